using NationalInstruments.VeriStand.Atml;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// Represents an action step that will execute as part of a Real-Time Sequence.
    /// </summary>
    [XmlInclude(typeof(MessageBoxStep))]
    [XmlInclude(typeof(RealTimeSequenceGroupStep))]
    [XmlInclude(typeof(MacroPlayerStep))]
    [XmlInclude(typeof(StartLoggingStep))]
    [XmlInclude(typeof(StopLoggingStep))]
    [XmlInclude(typeof(RealTimeSequenceCallStep))]
    [XmlInclude(typeof(StepGroup))]
    [XmlInclude(typeof(CloseProjectStep))]
    [XmlInclude(typeof(OpenProjectStep))]
    [XmlInclude(typeof(OpenWorkspaceStep))]
    [XmlInclude(typeof(OpenWorkspaceToolStep))]
    [XmlInclude(typeof(CloseWorkspaceStep))]
    [XmlInclude(typeof(SendProjectCommandStep))]
    [XmlInclude(typeof(SendWorkspaceToolMessageStep))]
    [XmlInclude(typeof(CommandShell))]
    [XmlInclude(typeof(LaunchNIVeriStand))]
    [XmlInclude(typeof(FTPDownload))]
    [XmlInclude(typeof(FTPUpload))]
    [XmlInclude(typeof(UpdateModelParametersFromFile))]
    public abstract class ActionStep : BaseNode
    {
        /// <summary>
        /// Changed only through SetState, which raises State property-changed events.
        /// </summary>
        private StepExecutionState state;
        private const string Delimiter = "/";

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionStep"/> class.
        /// </summary>
        protected ActionStep()
        {
            state = StepExecutionState.Idle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionStep"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        protected ActionStep(ActionStep node) : base(node)
        {
            // Copies the execution state too, so a copy made during a run does not start Idle.
            state = node.state;
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        [XmlIgnore]
        public StepExecutionState State
        {
            get { return state; }
        }

        /// <summary>
        /// Gets the step name.
        /// </summary>
        /// <value>
        /// The step name.
        /// </value>
        [XmlIgnore]
        public abstract string StepName
        {
            get;
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [XmlIgnore]
        public string Id
        {
            // Builds a "/" path of step names from the root down, e.g. "Setup/Group A/Close
            // Workspace".
            get
            {
                Stack<String> parentList = new Stack<String>();
                ActionStep current = this;
                int size = 0;
                while (current != null)
                {
                    parentList.Push(current.StepName);
                    // The size counts one delimiter per name, which is exactly the builder length,
                    // since each name is preceded by one "/".
                    size += (current.StepName.Length + Delimiter.Length);
                    current = current.Parent as ActionStep;
                }
                if (size > 0)
                {
                    StringBuilder builder = new StringBuilder(size);
                    foreach (string name in parentList)
                    {
                        builder.Append(Delimiter);
                        builder.Append(name);
                    }
                    // Drops the leading "/" added before the root name.
                    return builder.ToString(Delimiter.Length, size - Delimiter.Length);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Checks for errors within the node hierarchy.
        /// </summary>
        /// <returns>Collection of compilation events</returns>
        public virtual CompilationEvent[] CheckForErrors()
        {
            return new CompilationEvent[] { };
        }

        /// <summary>
        /// Query to see if a node is allowed to be inserted at a particular index as a child node.
        /// </summary>
        /// <param name="index">The index in the Children list that refers to the position where this node may be added.</param>
        /// <param name="type">The type of the node attempting to be inserted as a child.</param>
        /// <returns> True if the node can be inserted, false if not.</returns>
        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            // Steps have no children unless a subclass allows them.
            return false;
        }

        /// <summary>
        /// Resets the state of the node.
        /// </summary>
        internal virtual void ResetState()
        {
            this.SetState(StepExecutionState.Idle);
        }

        /// <summary>
        /// Pauses within the node hierarchy.
        /// </summary>
        internal virtual void PauseStep()
        {
            this.SetState(StepExecutionState.Paused);
        }

        /// <summary>
        /// Stops within the node hierarchy.
        /// </summary>
        internal virtual void StopStep()
        { }

        /// <summary>
        /// Terminates within the node hierarchy.
        /// </summary>
        internal virtual void TerminateStep()
        { }

        /// <summary>
        /// Continues within the node hierarchy.
        /// </summary>
        internal virtual void ContinueStep()
        {
            this.SetState(StepExecutionState.Running);
        }

        /// <summary>
        /// Occurs when [execute step completed].
        /// </summary>
        internal event ExecuteStepCompletedEventHandler ExecuteStepCompleted;

        /// <summary>
        /// Executes within the node hierarchy.
        /// </summary>
        /// <param name="context"></param>
        internal virtual void ExecuteStep(TestExecutionContext context)
        {
            this.SetState(StepExecutionState.Running);
        }

        /// <summary>
        /// Initializes the step.
        /// </summary>
        /// <param name="context"></param>
        internal virtual void InitializeStep(TestExecutionContext context)
        {
            this.SetState(StepExecutionState.Initializing);
        }

        /// <summary>
        /// Finalizes the step.
        /// </summary>
        /// <param name="context"></param>
        internal void FinalizeStep(TestExecutionContext context)
        {
            this.SetState(StepExecutionState.Finalizing);

            // The state is Finalizing during Finalize and Complete after it; if Finalize throws,
            // the state stays Finalizing.
            this.Finalize(context);

            this.SetState(StepExecutionState.Complete);
        }

        /// <summary>
        /// Finalizes the step.
        /// </summary>
        /// <param name="context"></param>
        internal virtual void Finalize(TestExecutionContext context)
        { }

        /// <summary>
        /// Stores the result data.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        internal void StoreResultData(Atml.Action result, DateTime startTime, DateTime endTime)
        {
            result.name = this.StepName;
            result.ID = this.Id;
            if (!String.IsNullOrEmpty(this.Description))
            {
                result.Description = this.Description;
            }
            result.startDateTime = startTime;
            result.endDateTime = endTime;
            result.endDateTimeSpecified = true;
        }
        
        internal void OnExecuteStepCompleted(Atml.Action result)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call does not cause a null call.
            ExecuteStepCompletedEventHandler handler = ExecuteStepCompleted;
            if (handler != null)
            {
                handler(this, new StepCompletedEventArgs(this, result));
            }
        }

        private void SetState(StepExecutionState newState)
        {
            if (newState != state)
            {
                state = newState;
                OnPropertyChanged(this, new PropertyChangedEventArgs("State"));
            }
        }

        internal override bool CheckRemoveProtection(int index)
        {
            // By default a step's children are protected from removal; groups override this.
            return true;
        }
    }
}

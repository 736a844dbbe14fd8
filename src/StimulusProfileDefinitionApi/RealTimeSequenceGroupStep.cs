using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ZipDistributionUtilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// Represents an action step that executes real-time sequences.
    /// </summary>
    public class RealTimeSequenceGroupStep : ActionStep
    {
        #region Fields

        /// <summary>
        /// Used by the parameterless constructor; StepName formats the group name behind a fixed
        /// prefix.
        /// </summary>
        private const string K_defaultName = "Real-Time Sequence Group";
        private IStimulusProfileSession session;
        private IWorkspace2 wksp;
        private string session_id;
        /// <summary>
        /// Serializes the session event handlers, the undeploy handler and Finalize, which can run
        /// on different threads and all touch session and the result fields.
        /// </summary>
        private Object sessionLock;
        
        //Results
        private Atml.TestGroup result;
        private List<Atml.Test> seqResults;
        private Dictionary<string, RealTimeSequenceCallStep> qualifiedNameTable;
        private System.DateTime startTime;
        private string groupName;

        // Properties for zipping remote sequence to send
        private Dictionary<string, string> zipPathMapping;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeSequenceGroupStep"/> class.
        /// </summary>
        /// <param name="groupName">The group name.</param>
        public RealTimeSequenceGroupStep(string groupName)
        {
            // The copy constructor makes its own lock as well, so a copy never shares a lock with
            // the node it was copied from.
            sessionLock = new Object();
            this.groupName = groupName;
            Uid = NationalInstruments.VeriStand.Internal.ResXKeys.RealTimeSequenceGroup;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeSequenceGroupStep"/> class.
        /// </summary>
        public RealTimeSequenceGroupStep() : this(K_defaultName)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeSequenceGroupStep"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public RealTimeSequenceGroupStep(RealTimeSequenceGroupStep node) : base(node)
        {
            sessionLock = new Object();
            // Only the name is copied here; the runtime fields are rebuilt by InitializeStep
            // before each run.
            groupName = node.groupName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the step name.
        /// </summary>
        /// <value>
        /// The step name.
        /// </value>
        public override string StepName
        {
            get { return string.Format(CultureInfo.InvariantCulture, "Real-Time Sequence Group: {0}", groupName); }
        }
        
        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        /// <exception cref="System.ArgumentNullException"></exception>
        [XmlAttribute("Name")]
        [PropertyUIDisplay("SequenceGroupStep.GroupName")]
        public string GroupName
        {
            get { return groupName; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (groupName != value)
                {
                    groupName = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("GroupName"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the sequences to execute in the group.
        /// </summary>
        /// <value>
        /// The sequences.
        /// </value>
        [XmlElement(ElementName = "RealTimeSequence")]
        public RealTimeSequenceCallStep[] Sequences
        {
            // Every child is cast to RealTimeSequenceCallStep; IsChildTypeInsertableAt admits only
            // that type, so the cast holds for children added through it.
            get
            {
                var calls = new List<RealTimeSequenceCallStep>();
                foreach (RealTimeSequenceCallStep step in GetChildren())
                {
                    calls.Add(step);
                }
                return calls.ToArray();
            }
            set
            {
                // Assignment replaces all existing children, and a null array leaves the group
                // empty.
                ClearChildren();
                if (value != null)
                {
                    foreach (RealTimeSequenceCallStep step in value)
                    {
                        AppendChild(step);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Initiailizes all the sequences in the group to prepare for execution
        /// </summary>
        /// <param name="context"></param>
        internal override void InitializeStep(TestExecutionContext context)
        {
            base.InitializeStep(context);
            // The outcome starts as Passed and is only replaced once SessionCompleted sees every
            // sequence result.
            result = new Atml.TestGroup();
            result.Outcome = new Atml.Outcome();
            result.Outcome.value = Atml.OutcomeValue.Passed;
            startTime = System.DateTime.Now;
            qualifiedNameTable = new Dictionary<string, RealTimeSequenceCallStep>();
            seqResults = new List<Atml.Test>();
            Factory factory = new Factory();
            wksp = factory.GetIWorkspace2(context.Gateway);
            // Subscribed before the session is created so an undeploy during setup is not missed;
            // Finalize removes this handler again.
            wksp.OnSystemStateChange += new DOnSystemStateChange(wksp_OnSystemStateChange);
            var qualifiedNameSessionCount = new Dictionary<string, int>();
            var sequenceCalls = new List<SequenceCallInfo>();

            // Do not zip for local gateway (only remote)
            if (context.IsGatewayRemote)
            {
                // Reset the zipped sequence path mapping
                zipPathMapping = new Dictionary<string, string>();
            }

            foreach (RealTimeSequenceCallStep seqStep in Sequences)
            {
                string seq = Path.GetFileNameWithoutExtension(seqStep.SequencePath);
                List<SequenceParameterAssignmentInfo> paramAssigns = null;
                // Counts calls per file name so repeated sequences stay distinct, e.g. two calls
                // to "a.nivsseq" become "a:1" and "a:2".
                if (qualifiedNameSessionCount.ContainsKey(seq))
                {
                    qualifiedNameSessionCount[seq]++;
                }
                else
                {
                    qualifiedNameSessionCount.Add(seq, 1);
                }
                seqStep.QualifiedName = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", seq, qualifiedNameSessionCount[seq]);
                // Throws on a duplicate key, which happens when two paths share a file name and
                // that name already ends in ":n" that collides; normal repeats are kept unique by
                // the counter.
                qualifiedNameTable.Add(seqStep.QualifiedName, seqStep);
                paramAssigns = new List<SequenceParameterAssignmentInfo>();
                foreach (RealTimeSequenceCallParameterAssignment paramAssign in seqStep.ParameterAssignments)
                {
                    paramAssigns.Add(new SequenceParameterAssignmentInfo(paramAssign.ParameterName, paramAssign.Value));
                }
                // Create ZIP distribution and use RemoteSequenceCallInfo for remote scenario
                if (context.IsGatewayRemote)
                {
                    // Check if the sequence is new
                    if (!zipPathMapping.ContainsKey(seqStep.SequencePath))
                    {
                        // Create the zip distribution
                        string zipPath;
                        ZipDistributionUtilities.CreateSequenceZipDistribution(seqStep.SequencePath, out zipPath);
                        zipPathMapping.Add(seqStep.SequencePath, zipPath);
                    }

                    sequenceCalls.Add(new RemoteSequenceCallInfo(seqStep.SequencePath,
                        seqStep.Target,
                        paramAssigns.ToArray(),
                        false,
                        seqStep.Timeout,
                        zipPathMapping[seqStep.SequencePath]
                        ));
                }
                else
                {
                    sequenceCalls.Add(new SequenceCallInfo(seqStep.SequencePath,
                    seqStep.Target,
                    paramAssigns.ToArray(),
                    false,
                    seqStep.Timeout));
                }
            }
            lock (sessionLock)
            {
                // Created under the lock so the undeploy handler never sees a half-wired session;
                // session may be null, and each later step checks for that.
                session = factory.GetIStimulusProfileSession(context.Gateway, StepName, sequenceCalls.ToArray(), Description);
                if (session != null)
                {
                    foreach (string s in session.SequenceNames)
                    {
                        var seq = session.GetSequence(s);
                        // SequenceCompleted looks up the sender's Name in qualifiedNameTable, so
                        // session sequence names are expected to match the qualified names built
                        // above.
                        seq.SequenceComplete += new DOnSequenceComplete(SequenceCompleted);
                    }
                    session.SessionComplete += new DOnSessionComplete(SessionCompleted);
                }
                else
                {
                    // Without a session nothing would ever complete the step.
                    throw new VeriStandException(ErrorCode.GenericError, "No sequence session is available on the gateway.");
                }
            }
        }
        
        /// <summary>
        /// Called by system state changes, particularly needed for weird events caused by new app builder post-processing.
        /// </summary>
        /// <param name="state">New state</param>
        void wksp_OnSystemStateChange(byte state)
        {
          //If the state becomes not deployed, abruptly stop the real time sequences
          if (state == (byte)NativeSystemState.Undeployed)
          {
            lock (sessionLock)
            {
              if (session != null)
              {
                
                var error = new Error(ErrorCode.ConfigurationNotDeployedError, String.Empty, RealTimeSequenceDefinitionApi.Properties.Resources.ConfigurationNotDeployedErrorMessage);
                Atml.Test result = new Atml.Test(error);
                StoreResultData(result, startTime, DateTime.Now);
                OnExecuteStepCompleted(result);
                // The step is complete: later completions of the session must not complete it
                // again, and Finalize has only the workspace handler left to detach.
                foreach (string s in session.SequenceNames)
                {
                    session.GetSequence(s).SequenceComplete -= new DOnSequenceComplete(SequenceCompleted);
                }
                session.SessionComplete -= new DOnSessionComplete(SessionCompleted);
                wksp.OnSystemStateChange -= new DOnSystemStateChange(wksp_OnSystemStateChange);
                session = null;
              }
            }
            
          }
        }

        /// <summary>
        /// Executes all sequences in the group.
        /// </summary>
        /// <param name="context"></param>
        internal override void ExecuteStep(TestExecutionContext context)
        {
            base.ExecuteStep(context);
            if (session != null)
            {
                // session_id receives the deployment id; it is not read anywhere in this class.
                session.Deploy(true, out session_id);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Handles the sequence group session complete event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SessionCompleted(object sender, System.EventArgs e)
        {
            lock (sessionLock)
            {
                // A session cleared by an undeploy or by Finalize has completed the step already.
                if (session == null)
                {
                    return;
                }
                // Runs under the same lock as SequenceCompleted, so no result is added while the
                // array is copied.
                result.Items = seqResults.ToArray();
                bool aborted = false;
                bool failed = false;
                foreach (Atml.Action item in seqResults)
                {
                    aborted |= item.Aborted;
                    failed |= item.Failed;
                    // Aborted outranks failed, so the scan stops at the first abort; an empty
                    // result list gives Passed.
                    if (aborted)
                    {
                        break;
                    }
                }
                if (aborted)
                {
                    result.Outcome.value = Atml.OutcomeValue.Aborted;
                }
                else if (failed)
                {
                    result.Outcome.value = Atml.OutcomeValue.Failed;
                }
                else
                {
                    result.Outcome.value = Atml.OutcomeValue.Passed;
                }
                StoreResultData(result, startTime, DateTime.Now);
                OnExecuteStepCompleted(result);
            }
        }

        /// <summary>
        /// Handles the sequence complete event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="SequenceCompleteEventArgs"/> instance containing the event data.</param>
        private void SequenceCompleted(object sender, SequenceCompleteEventArgs e)
        {
            lock (sessionLock)
            {
                string name = (sender as ISequenceControl).Name;
                DataValue returnVal = e.ReturnValue;
                // seqResults is null once Finalize has run, so a late completion event is dropped.
                if (seqResults != null)
                {
                    // Throws KeyNotFoundException if the sender's name was not registered in
                    // InitializeStep.
                    RealTimeSequenceCallStep call = qualifiedNameTable[name];
                    Atml.Test result = call.GetResult(returnVal, e.Aborted, startTime, e.Error);
                    lock (seqResults)
                    {
                        seqResults.Add(result);
                    }

                }
            }
        }

        #endregion

        /// <summary>
        /// Clean up the group when execution is completed.
        /// </summary>
        /// <param name="context"></param>
        internal override void Finalize(TestExecutionContext context)
        {
            // Handlers are removed before undeploying so the teardown does not raise completion
            // events into this step. The session is read under the lock, so an undeploy handler
            // still at work has cleared it by then.
            IStimulusProfileSession openSession;
            lock (sessionLock)
            {
                openSession = session;
            }
            if (openSession != null)
            {
                foreach (string s in openSession.SequenceNames)
                {
                    var seq = openSession.GetSequence(s);
                    seq.SequenceComplete -= new DOnSequenceComplete(SequenceCompleted);
                }
                openSession.SessionComplete -= new DOnSessionComplete(SessionCompleted);
                wksp.OnSystemStateChange -= new DOnSystemStateChange(wksp_OnSystemStateChange);

                if (openSession.Deployed)
                {
                    openSession.Undeploy();
                }
            }
            else if (wksp != null)
            {
                // No session was made, or an undeploy cleared it: the handler goes all the same.
                wksp.OnSystemStateChange -= new DOnSystemStateChange(wksp_OnSystemStateChange);
            }
            // Clearing these fields under the lock makes any handler still in flight see null and
            // skip its work.
            lock (sessionLock)
            {
                session = null;
                wksp = null;
                result = null;
                qualifiedNameTable = null;
                seqResults = null;

                // Delete the Zip distributions from the temp directory if there are any
                if (zipPathMapping != null)
                {
                    // Only files that still exist are deleted; a missing zip is skipped without
                    // error.
                    foreach (string path in zipPathMapping.Values)
                    {
                        // If the file exists, delete it
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }

                    zipPathMapping = null;
                }
            }
        }
        
        /// <summary>
        /// Pauses the group.
        /// </summary>
        internal override void PauseStep()
        {
            base.PauseStep();
            if (session != null)
            {
                session.Pause();
            }
        }
        
        /// <summary>
        /// Stops the group.
        /// </summary>
        internal override void StopStep()
        {
            base.StopStep();
            if (session != null)
            {
                session.Stop();
            }
        }

        /// <summary>
        /// Terminates the group.
        /// </summary>
        internal override void TerminateStep()
        {
            base.TerminateStep();
            if (session != null)
            {
                session.Abort();
            }
        }

        /// <summary>
        /// Continues the group.
        /// </summary>
        internal override void ContinueStep()
        {
            base.ContinueStep();
            if (session != null)
            {
                session.Run();
            }
        }

        /// <summary>
        /// Checks for errors within the node hierarchy.
        /// </summary>
        /// <returns>Collection of compilation events</returns>
        public override CompilationEvent[] CheckForErrors()
        {
            List<CompilationEvent> events = new List<CompilationEvent>();
            foreach (RealTimeSequenceCallStep seq in Sequences)
            {
                events.AddRange(seq.CheckForErrors());
            }
            return events.ToArray();
        }

        /// <summary>
        /// Checks to see if the child node at the element specified by the index is protected by the node.
        /// </summary>
        /// <param name="Index">The index of the child</param>
        /// <returns><see langword="true"/> if the child is protected, <see langword="false"/> otherwise.</returns>
        internal override bool CheckRemoveProtection(int Index)
        {
            // Any sequence call in the group may be removed.
            return false;
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            // Only sequence calls may be children; index may equal Children.Count to append at the
            // end.
            return type == typeof(RealTimeSequenceCallStep) && index >= 0 && index <= Children.Count;
        }

        /// <summary>
        /// Adds a real time sequence to the group
        /// </summary>
        /// <param name="sequence">Real time sequence to add</param>
        public void AddSequence(RealTimeSequenceCallStep sequence)
        {
            AppendChild(sequence);
        }
    }
}

/*
 * Defines the messages that carry execution commands and step results. Each subclass only
 * overrides MessageType: run, pause, stop, abort or step complete, while the base class reports
 * None. A receiver can therefore tell the messages apart by that value alone. StepCompleteMessage
 * also carries the finished ActionStep and its ATML result. Both are set once in its constructor
 * and exposed read-only.
 */
namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    internal class ExecutionSystemMessage
    {
        #region properties
        internal virtual ExecutionSystemMessageType MessageType
        {
            // A plain base instance stands for no command at all.
            get { return ExecutionSystemMessageType.None; }
        }
        #endregion
    }
    internal class RunMessage : ExecutionSystemMessage
    {
        #region properties
        internal override ExecutionSystemMessageType MessageType
        {
            get { return ExecutionSystemMessageType.Run; }
        }
        #endregion
    }
    internal class PauseMessage : ExecutionSystemMessage
    {
        #region properties
        internal override ExecutionSystemMessageType MessageType
        {
            get { return ExecutionSystemMessageType.Pause; }
        }
        #endregion
    }
    internal class StopMessage : ExecutionSystemMessage
    {
        #region properties
        internal override ExecutionSystemMessageType MessageType
        {
            get { return ExecutionSystemMessageType.Stop; }
        }
        #endregion
    }
    internal class AbortMessage : ExecutionSystemMessage
    {
        #region properties
        internal override ExecutionSystemMessageType MessageType
        {
            get { return ExecutionSystemMessageType.Abort; }
        }
        #endregion
    }
    internal class StepCompleteMessage : ExecutionSystemMessage
    {
        /// <summary>
        /// Readonly, so the step and result paired in a message cannot drift apart after
        /// construction.
        /// </summary>
        readonly Atml.Action stepResult;
        readonly ActionStep step;
        #region methods
        internal StepCompleteMessage(ActionStep Step, Atml.Action StepResult)
        {
            step = Step;
            stepResult = StepResult;
        }
        #endregion
        #region properties
        internal override ExecutionSystemMessageType MessageType
        {
            get { return ExecutionSystemMessageType.StepComplete; }
        }
        internal Atml.Action StepResult { get { return stepResult; } }
        internal ActionStep Step { get { return step; } }
        #endregion
    }
}

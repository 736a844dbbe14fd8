/*
 * Declares the enums and one event delegate for stimulus profile steps, covering their state,
 * results, evaluation, log segmenting and project commands.
 */
namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    public enum BoundsCheckType
    {
    Inbounds,
    OutOfBounds,
    }

    public enum EvaluationType
    {
    AlwaysPass,
    Boolean,
    NumericBoundsCheck,
    }

    internal delegate void ExecuteStepCompletedEventHandler(object sender, StepCompletedEventArgs e);

    /// <summary>
    /// Values are explicit, so reordering lines keeps each number, and None, at 0, is the default.
    /// </summary>
    internal enum ExecutionSystemMessageType
    {
        None = 0,
        Run = 1,
        Pause = 2,
        Stop = 3,
        Abort = 4,
        StepComplete = 5
    }

    public enum LogFileSegmentingOptions
    {
    DoNotSegment,
    OnStartTrigger,
    SizeLimit,
    }

    public enum StepExecutionState
    {
    Idle,
    Initializing,
    Running,
    Paused,
    Finalizing,
    Complete,
    }

    /// <summary>
    /// default(StepResult) is NotExecuted, the 0 member.
    /// </summary>
    public enum StepResult
    {
    NotExecuted,
    Aborted,
    Failed,
    Passed,
    }

    public enum VeriStandProjectCommand
    {
    Run,
    Deploy,
    Connect,
    Disconnect,
    Undeploy,
    }
}

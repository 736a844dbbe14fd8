using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using NationalInstruments.VeriStand.Internal;
using System;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// Opens the Workspace for the current project.
    /// </summary>
    /// <remarks>The step will fail if there is no active project.</remarks>
    public class OpenWorkspaceStep : ActionStep
    {

        /// <summary>
        /// Initializes a new instance of the OpenWorkspaceStep class.
        /// </summary>
        public OpenWorkspaceStep()
        {
            //Need to present a strongly typed resource string so that the run-time host can localize the step.
            Uid = ResXKeys.OpenVeriStandWorkspace;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public OpenWorkspaceStep(OpenWorkspaceStep node)
            : base(node)
        {
        }

        internal override void ExecuteStep(TestExecutionContext context)
        {
            base.ExecuteStep(context);
            DateTime startTime = DateTime.Now;
            Factory factory = new Factory();
            Error error;

            // Only the first active project is used. If there are several, the rest are ignored.
            string[] activeProjects = factory.GetActiveProjects(context.Gateway, out error);

            if (activeProjects.Length > 0)
            {
                IProject project = null;
                // An empty user name and password are passed because the project is already open,
                // and only a reference to it is needed.
                project = factory.GetIProject(context.Gateway, activeProjects[0], string.Empty, string.Empty, out error);
                if (!error)
                {
                    error = project.OpenWorkspace();
                }
            }
            else
            {
                // When there are no projects, a query error is kept, so the more specific failure
                // wins over the generic "no active project" error.
                if (!error)
                {
                    error = new Error(ErrorCode.IfNoActiveProjectOpenWorkspaceFailed, string.Empty, Resources.NoActiveVeriStandProjectErrorMessage);
                }
            }

            Atml.Test result = new Atml.Test(error);
            //Store the start time, end time, outcome, and data.
            this.StoreResultData(result, startTime, DateTime.Now);

            //Notify the VeriStand sequence editor that this step has completed.
            OnExecuteStepCompleted(result);
        }

        /// <summary>
        /// The name to show in the list of steps.
        /// </summary>
        public override string StepName
        {
            get { return "Open Workspace"; }
        }
    }
}

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    using System;
    using ClientAPI;
    using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
    
    /// <summary>
    /// Represents an action step that closes any open VeriStand workspaces.
    /// </summary>
    public class CloseWorkspaceStep : ActionStep
    {
      /// <summary>
      /// Initializes a new instance of the <see cref="CloseWorkspaceStep"/> class.
      /// </summary>
      public CloseWorkspaceStep() 
        {
          Uid = NationalInstruments.VeriStand.Internal.ResXKeys.CloseVeriStandWorkspace;
        }

      /// <summary>
      /// Initializes a new instance of the <see cref="CloseWorkspaceStep"/> class.
      /// </summary>
      /// <param name="node">The node.</param>
      public CloseWorkspaceStep(CloseWorkspaceStep node) : base(node)
      { }

      /// <summary>
      /// Executes within the node hierarchy.
      /// </summary>
      /// <param name="context"></param>
      internal override void ExecuteStep(TestExecutionContext context)
      {
          base.ExecuteStep(context);

          //check the time now
          DateTime now = DateTime.Now;
          
          //Create factory to check to see if the project is resolved
          Factory factory = new Factory();
          Atml.Test result;
          Error error;

          //Get active project - this is the canonical path
          String[] canonicalPaths = factory.GetActiveProjects(context.Gateway,out error);
          // Throws if GetActiveProjects returns null; with several active projects only the first
          // is used.
          if (canonicalPaths.Length > 0)
          {
              //At this point, there should only be one canonical path

              IProject project = null;

              //Get the IProject of the now active project
                project = factory.GetIProject(context.Gateway, canonicalPaths[0], string.Empty, string.Empty, out error);

              // The workspace is closed only if the project lookup succeeded; otherwise that
              // lookup error becomes the result.
              if (!error)
              {
                  error = project.CloseWorkspace();
                  
              }
          }
          else
          {
             
              // An error from GetActiveProjects is kept; the no-project error is set only when the
              // call itself succeeded.
              if (!error)
              {
                  error = new Error(ErrorCode.NoActiveVeriStandProject, String.Empty, RealTimeSequenceDefinitionApi.Properties.Resources.NoActiveVeriStandProjectErrorMessage);
              }
          }

          result = new Atml.Test(error);
          this.StoreResultData(result, now, System.DateTime.Now);
          this.OnExecuteStepCompleted(result);

      }

      /// <summary>
      /// Gets the step name.
      /// </summary>
      /// <value>
      /// The step name.
      /// </value>
      public override string StepName
      {
          get { return "Close Workspace"; }
      }

    }
}

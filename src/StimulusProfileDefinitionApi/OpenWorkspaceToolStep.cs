using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using NationalInstruments.VeriStand.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// A step that will open the specified workspace tool in the VeriStand Workspace.
    /// </summary>
    public class OpenWorkspaceToolStep : ActionStep
    {
        //This step will map this command to a parameter in the ATML output.
        private const string K_PathParamID = "Path";

        //These variables are mapped to properties on the step and are the serialized values.
        string path;
        int initialTime_ms;

        /// <summary>
        /// Initializes a new instance of the OpenWorkspaceToolStep class.
        /// </summary>
        /// <param name="workspaceToolPath">Specifies the path to the LabVIEW VI to run as a tool.</param>
        /// <remarks>
        /// You can check for the existence of problems that prevent the step from running correctly with the step's
        /// <see cref="CheckForErrors"/> method. Before you run the step, address any problems that exist.
        /// </remarks>
        public OpenWorkspaceToolStep(string workspaceToolPath)
        {
            this.path = workspaceToolPath;
            this.initialTime_ms = 0;
            //Need to present a strongly typed resource string so that the run-time host can localize the step.
            Uid = ResXKeys.OpenWorkspaceTool;
        }

        /// <summary>
        /// Initializes a new instance of the OpenWorkspaceToolStep class.
        /// </summary>
        /// <remarks>
        /// You can check for the existence of problems that prevent the step from running correctly with the step's
        /// <see cref="CheckForErrors"/> method. Before you run the step, address any problems that exist.
        /// </remarks>
        public OpenWorkspaceToolStep() : this(string.Empty)
        {

        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public OpenWorkspaceToolStep(OpenWorkspaceToolStep node)
            : base(node)
        {
            this.path = node.path;
            this.initialTime_ms = node.initialTime_ms;
        }

        /// <summary>
        /// The display name for the step. This is useful when creating a list of steps that lists the name and use information for the step.
        /// </summary>
        public override string StepName
        {
            get { return string.Format(CultureInfo.InvariantCulture, "Open Workspace Tool: {0}", Path.GetFileName(this.path)); }
        }

        /// <summary>
        /// Gets or sets the path to a LabVIEW VI to run as a workspace tool.
        /// </summary>
        [PathString("LabVIEW Virtual Instrument File", "*.vi")]
        [PropertyUIDisplay("Tool.WorkspaceToolPath")]
        public string WorkspaceToolPath
        {
            get { return this.path; }
            set
            {
                // A null value is rejected here, unlike the other path setters. Note that the
                // constructor can still store null.
                if (value == null)
                {
                    throw new ArgumentNullException("WorkspaceToolPath");
                }
                if (this.path != value)
                {
                    this.path = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("WorkspaceToolPath"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the time to leave the workspace tool running after opening it.  Generally
        /// used to provide enough time to initialize the workspace tool.
        /// </summary>
        [DefaultValue(0)]
        [PropertyUIDisplay("OpenWorkspaceToolStep.InitializationTime")]
        public int InitializationTime
        {
            get { return this.initialTime_ms; }

            set
            {
                // Negative values are rejected because Thread.Sleep treats -1 as an infinite wait
                // and throws on other negative values.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("InitializationTime", "value must be greater than or equal to zero");
                }

                if (this.initialTime_ms != value)
                {
                    this.initialTime_ms = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("InitializationTime"));
                }
            }
        }

        internal override void ExecuteStep(TestExecutionContext context)
        {
            base.ExecuteStep(context);
            DateTime startTime = DateTime.Now;
            Factory factory = new Factory();
            Error error;

            string[] activeProjects = factory.GetActiveProjects(context.Gateway, out error);

            if (activeProjects.Length > 0)
            {
                IProject project = null;
                project = factory.GetIProject(context.Gateway, activeProjects[0], string.Empty, string.Empty, out error);
                if (!error)
                {
                    error = project.OpenTool(this.path);
                }
            }
            else
            {
                if (!error)
                {
                    error = new Error(ErrorCode.IfNoActiveProjectOpenWorkspaceFailed, string.Empty, Resources.NoActiveVeriStandProjectErrorMessage);
                }
            }

            // The wait happens only after a successful open. With the default of 0, no wait
            // happens at all.
            if (!error && this.initialTime_ms > 0)
            {
                // This blocks the executing thread for the whole initialization time; for example,
                // 2000 adds about 2 s to the recorded end time.
                Thread.Sleep(this.initialTime_ms);
            }

            Atml.Test result = new Atml.Test(error);
            // The path is recorded even when the step fails, so the report always shows which tool
            // was attempted.
            result.Parameters = new Atml.Parameter[] { new Atml.Parameter(K_PathParamID, this.path) };

            //Store the start time, end time, outcome, and data.
            this.StoreResultData(result, startTime, DateTime.Now);

            //Notify the VeriStand sequence editor that this step has completed.
            OnExecuteStepCompleted(result);
        }

        ///<inheritdoc/>
        public override CompilationEvent[] CheckForErrors()
        {
            List<CompilationEvent> compilationEvents = new List<CompilationEvent>();

            // An empty default path fails this check, so a new step reports WorkspaceToolNotFound
            // until a path is set.
            if (!File.Exists(this.WorkspaceToolPath))
            {
                compilationEvents.Add(CompilationEvent.WorkspaceToolNotFound(this, this.WorkspaceToolPath));
            }
            return compilationEvents.ToArray();
        }

        // Allow Workspace Tool VI paths via relative paths to be openable from the Open Tool step.
        internal override void OnSerializing()
        {
            // This uses the same symbolic-path round trip as OpenProjectStep. The path is relative
            // only on disk and absolute in memory.
            path = DirectoryUtilities.GetSymbolicPath(path, Path.GetDirectoryName(Root.FilePath), SpecialDirectories.VeriStandProjectPath);
            base.OnSerializing();
        }

        internal override void OnSerialized()
        {
            DirectoryUtilities.TryGetFullPath(path, Path.GetDirectoryName(Root.FilePath), out string absolutePath);
            path = absolutePath;
            base.OnSerialized();
        }

        internal override void OnDeserialized()
        {
            DirectoryUtilities.TryGetFullPath(path, Path.GetDirectoryName(Root.FilePath), out string absolutePath);
            path = absolutePath;
            base.OnDeserialized();
        }
    }

    /// <summary>
    /// A step that will send a command to the active VeriStand project.
    /// </summary>
    public class SendProjectCommandStep : ActionStep
    {
        //This step will map this command to a parameter in the ATML output.
        private const string K_CommandParamID = "Command";

        private VeriStandProjectCommand command;

        /// <summary>
        /// Initializes a new instance of the SendProjectCommandStep class.
        /// </summary>
        /// <param name="command">Specifies the command to execute on the active project.</param>
        /// <remarks>
        /// You can check for the existence of problems that prevent the step from running correctly with the step's
        /// <see cref="CheckForErrors"/> method. Before you run the step, address any problems that exist.
        /// </remarks>
        public SendProjectCommandStep(VeriStandProjectCommand command)
        {
            this.command = command;
            //Need to present a strongly typed resource string so that the run-time host can localize the step.
            Uid = ResXKeys.ControlActiveVeriStandProject;
        }

        /// <summary>
        /// Initializes a new instance of the SendProjectCommandStep class.
        /// </summary>
        /// <remarks>
        /// You can check for the existence of problems that prevent the step from running correctly with the step's
        /// <see cref="CheckForErrors"/> method. Before you run the step, address any problems that exist.
        /// </remarks>
        public SendProjectCommandStep() : this(VeriStandProjectCommand.Run)
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public SendProjectCommandStep(SendProjectCommandStep node)
            : base(node)
        {
            this.command = node.command;
        }

        /// <summary>
        /// The display name for the step. This is useful when creating a list of steps that lists the name and use information for the step.
        /// </summary>
        public override string StepName
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0} Active VeriStand Project", this.command); }
        }

        /// <summary>
        /// Gets or sets the command to execute on the active project.
        /// </summary>
        [PropertyUIDisplay("SendProjectCommandStep.Command")]
        public VeriStandProjectCommand Command
        {
            get { return this.command; }
            set
            {
                if (this.command != value)
                {
                    this.command = value;
                    // The change event uses the ATML parameter ID "Command", which matches the
                    // property name.
                    OnPropertyChanged(this, new PropertyChangedEventArgs(K_CommandParamID));
                }
            }
        }

        internal override void ExecuteStep(TestExecutionContext context)
        {
            base.ExecuteStep(context);

            DateTime startTime = DateTime.Now;

            Factory factory = new Factory();
            // This initial value is always overwritten by the out argument of GetActiveProjects.
            Error error = Error.NoError;

            IProject project = null;
            string[] activeProjects = factory.GetActiveProjects(context.Gateway, out error);

            if (activeProjects.Length > 0)
            {
                project = factory.GetIProject(context.Gateway, activeProjects[0], string.Empty, string.Empty, out error);
            }
            else
            {
                if (!error)
                {
                    error = new Error(ErrorCode.IfNoActiveProjectOpenWorkspaceFailed, string.Empty, Resources.NoActiveVeriStandProjectErrorMessage);
                }
            }

            // project is non-null here only because a clear error implies the branch above ran
            // GetIProject successfully.
            if (!error)
            {
                switch (command)
                {
                    case VeriStandProjectCommand.Connect:
                        error = project.Connect();
                        break;
                    case VeriStandProjectCommand.Deploy:
                        error = project.Deploy();
                        break;
                    case VeriStandProjectCommand.Disconnect:
                        error = project.Disconnect();
                        break;
                    case VeriStandProjectCommand.Run:
                        error = project.Run();
                        break;
                    case VeriStandProjectCommand.Undeploy:
                        error = project.Undeploy();
                        break;
                    default:
                        // This is reached only for an enum value outside the five handled cases,
                        // for example one cast from an int. It throws instead of producing a
                        // result.
                        throw new NotImplementedException();
                }
            }
            Atml.Test result = new Atml.Test(error);
            // The command is stored by its enum name, for example "Deploy", so reports do not
            // depend on the numeric values.
            result.Parameters = new Atml.Parameter[] { new Atml.Parameter(K_CommandParamID, this.command.ToString()) };

            //Store the start time, end time, outcome, and data.
            this.StoreResultData(result, startTime, DateTime.Now);

            //Notify the VeriStand sequence editor that this step has completed.
            OnExecuteStepCompleted(result);
        }
    }

    /// <summary>
    /// A step that will send a message to a workspace tool.
    /// </summary>
    public class SendWorkspaceToolMessageStep : ActionStep
    {
        //These commands are used to generate the ATML.
        private const string K_PathParamID = "Path";
        private const string K_CommandParamID = "Command";
        private const string K_DataParamID = "Data";
        private const string K_TimeoutID = "Timeout";

        //These variables are mapped to properties on the step and are the serialized values.
        string path;
        string command;
        string data;
        /// <summary>
        /// The documented range is 100 to 10000 ms, but the setter does not enforce it. The default
        /// constructor stores 0.
        /// </summary>
        uint timeout;

        /// <summary>
        /// Initializes a new instance of the SendWorkspaceToolMessageStep class.
        /// </summary>
        /// <param name="workspaceToolPath">Specifies the absolute path to the workspace tool VI to message.</param>
        /// <param name="command">Specifies the command to send to the workspace tool.</param>
        /// <param name="data">Specifies the data to send to the workspace tool.</param>
        /// <param name="timeout">
        /// Specifies the number of milliseconds to wait before returning the 
        /// response to the run-time system. If the response is not received by this method 
        /// in the 'Timeout' given. An error will be thrown. The valid values are 100 - 10000.
        /// </param>
        /// <remarks>
        /// You can check for the existence of problems that prevent the step from running correctly with the step's
        /// <see cref="CheckForErrors"/> method. Before you run the step, address any problems that exist.
        /// </remarks>
        public SendWorkspaceToolMessageStep(string workspaceToolPath, string command, string data, uint timeout)
        {
            this.path = workspaceToolPath;
            this.command = command;
            this.data = data;
            this.timeout = timeout;
            //Need to present a strongly typed resource string so that the run-time host can localize the step.
            Uid = ResXKeys.SendWorkspaceToolMessage;
        }

        /// <summary>
        /// Initializes a new instance of the SendWorkspaceToolMessageStep class.
        /// </summary>
        /// <remarks>
        /// You can check for the existence of problems that prevent the step from running correctly with the step's
        /// <see cref="CheckForErrors"/> method. Before you run the step, address any problems that exist.
        /// </remarks>
        public SendWorkspaceToolMessageStep() : this(string.Empty, string.Empty, string.Empty, 0)
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public SendWorkspaceToolMessageStep(SendWorkspaceToolMessageStep node)
            : base(node)
        {
            this.path = node.path;
            this.command = node.command;
            this.data = node.data;
            this.timeout = node.timeout;
        }

        /// <summary>
        /// The display name for the step. This is useful when creating a list of steps that lists the name and use information for the step.
        /// </summary>
        public override string StepName
        {
            get { return string.Format(CultureInfo.InvariantCulture, "Send Workspace Tool Message: [{0}, \"{1}\"]", Path.GetFileName(this.path), this.Command); }
        }

        /// <summary>
        /// Gets or sets the absolute path to the LabVIEW VI that is running as a workspace tool.
        /// </summary>
        [PathString("LabVIEW Virtual Instrument File", "*.vi")]
        [PropertyUIDisplay("Tool.WorkspaceToolPath")]
        public string WorkspaceToolPath
        {
            get { return this.path; }
            set
            {
                if (this.path != value)
                {
                    this.path = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("WorkspaceToolPath"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the command to send to the workspace tool VI.
        /// </summary>
        [PropertyUIDisplay("SendWorkspaceToolMessageStep.Command")]
        public string Command
        {
            get { return this.command; }
            set
            {
                if (this.command != value)
                {
                    this.command = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs(K_CommandParamID));
                }
            }
        }

        /// <summary>
        /// Gets or sets the data to send to the workspace tool VI.
        /// </summary>
        [PropertyUIDisplay("SendWorkspaceToolMessageStep.Data")]
        [MultilineString]
        public string Data
        {
            get { return this.data; }
            set
            {
                if (this.data != value)
                {
                    this.data = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs(K_DataParamID));
                }
            }
        }

        /// <summary>
        /// Gets or sets the time to wait for a response before sending an error. Valid values are between 100 and 10000.
        /// </summary>
        [PropertyUIDisplay("SendWorkspaceToolMessageStep.Timeout")]
        public uint Timeout
        {
            get { return this.timeout; }
            set
            {
                if (this.timeout != value)
                {
                    this.timeout = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs(K_TimeoutID));
                }
            }
        }

        internal override void ExecuteStep(TestExecutionContext context)
        {
            base.ExecuteStep(context);
            DateTime startTime = DateTime.Now;
            Error error;
            string response = string.Empty;

            Factory factory = new Factory();
            string[] activeProjects = factory.GetActiveProjects(context.Gateway, out error);

            if (activeProjects.Length > 0)
            {
                IProject project = null;
                project = factory.GetIProject(context.Gateway, activeProjects[0], string.Empty, string.Empty, out error);
                if (!error)
                {
                    // The timeout is passed through unchecked, and any reply text comes back in
                    // response, which stays empty on failure.
                    error = project.SendToolMessage(this.path, this.command, this.data, this.timeout, out response);
                }
            }
            else
            {
                if (!error)
                {
                    error = new Error(ErrorCode.IfNoActiveProjectOpenWorkspaceFailed, string.Empty, Resources.NoActiveVeriStandProjectErrorMessage);
                }
            }

            Atml.Test result = new Atml.Test(error);
            result.Parameters = new Atml.Parameter[] { 
                new Atml.Parameter(K_PathParamID, this.path), 
                new Atml.Parameter(K_CommandParamID, this.command), 
                new Atml.Parameter(K_DataParamID, this.data), 
                new Atml.Parameter(K_TimeoutID, (int)this.timeout)
            };
            // Data is attached only for a non-empty reply, so steps without a reply carry no Data
            // element.
            if (!string.IsNullOrEmpty(response)) //if toolbar message has a response send it back here
            {
                Atml.@string value = new Atml.@string();
                value.Value = response;
                result.Data = new Atml.Value();
                result.Data.Item = value;
            }

            //Store the start time, end time, outcome, and data.
            this.StoreResultData(result, startTime, DateTime.Now);

            //Notify the VeriStand sequence editor that this step has completed.
            OnExecuteStepCompleted(result);
        }

        /// <inheritdoc/>
        internal override void OnSerializing()
        {
            // The same relative-path handling as the other tool steps keeps both steps' paths
            // consistent after a move.
            path = DirectoryUtilities.GetSymbolicPath(path, Path.GetDirectoryName(Root.FilePath), SpecialDirectories.VeriStandProjectPath);
            base.OnSerializing();
        }

        internal override void OnSerialized()
        {
            DirectoryUtilities.TryGetFullPath(path, Path.GetDirectoryName(Root.FilePath), out string absolutePath);
            path = absolutePath;
            base.OnSerialized();
        }

        internal override void OnDeserialized()
        {
            DirectoryUtilities.TryGetFullPath(path, Path.GetDirectoryName(Root.FilePath), out string absolutePath);
            path = absolutePath;
            base.OnDeserialized();
        }
    }
}

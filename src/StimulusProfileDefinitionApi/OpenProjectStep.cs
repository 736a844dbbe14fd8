using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// A step that will open the specified .nivsproj project in VeriStand.
    /// </summary>
    public class OpenProjectStep : ActionStep
    {
        //These variables are mapped to properties on the step and are the serialized values.
        string path;
        string userName;
        string password;
        bool showProject;

        /// <summary>
        /// Initializes a new instance of the OpenProjectStep class.
        /// </summary>
        /// <param name="path">Path to the .nivsproj file.</param>
        /// <param name="userName">User name for the project. This only applies if the project is secured.</param>
        /// <param name="password">Password for the project. This only applies if the project is secured.</param>
        /// <param name="showProject">
        /// Determines whether the project is shown on the desktop after VeriStand opens it. This is only applicable if VeriStand is shown.
        /// </param>
        /// <remarks>
        /// You can check for the existence of problems that prevent the step from running correctly with the step's
        /// <see cref="CheckForErrors"/> method. Before you run the step, address any problems that exist.
        /// </remarks>
        public OpenProjectStep(string path, string userName, string password, bool showProject)
        {
            this.path = path;
            this.userName = userName;
            this.password = password;
            this.showProject = showProject;

            //Need to present a strongly typed resource string so that the run-time host can localize the step.
            Uid = ResXKeys.OpenVeriStandProject;
        }

        /// <summary>
        /// Initializes a new instance of the OpenProjectStep class.
        /// </summary>
        /// <remarks>
        /// You can check for the existence of problems that prevent the step from running correctly with the step's 
        /// <see cref="CheckForErrors"/> method. Before you run the step, address any problems that exist.
        /// </remarks>
        public OpenProjectStep()
            : this(string.Empty, string.Empty, string.Empty, false)
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public OpenProjectStep(OpenProjectStep node)
            : base(node)
        {
            this.path = node.path;
            this.userName = node.userName;
            this.password = node.password;
            this.showProject = node.showProject;
        }

        /// <summary>
        /// The display name for the step. This is useful when creating a list of steps that lists the name and use information for the step.
        /// </summary>
        public override string StepName
        {
            get { return string.Format(CultureInfo.InvariantCulture, "Open VeriStand Project: {0}", Path.GetFileName(this.path)); }
        }

        /// <summary>
        /// Path to the .nivsproj file.
        /// </summary>
        [PathString("VeriStand Project File", "*.nivsproj")]
        [PropertyUIDisplay("OpenProjectStep.ProjectPath")]
        public string ProjectPath
        {
            get { return this.path; }
            set
            {
                if (this.path != value)
                {
                    this.path = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("ProjectPath"));
                }
            }
        }

        /// <summary>
        /// User name to access a password-protected project.
        /// </summary>
        [PropertyUIDisplay("OpenProjectStep.Username")]
        public string UserName
        {
            get { return this.userName; }
            set
            {
                if (this.userName != value)
                {
                    this.userName = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("UserName"));
                }
            }
        }

        /// <summary>
        /// Password to access a password-protected project.
        /// </summary>
        [PropertyUIDisplay("OpenProjectStep.Password")]
        public string Password
        {
            get { return this.password; }
            set
            {
                if (this.password != value)
                {
                    this.password = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Password"));
                }
            }
        }

        /// <summary>
        /// Determines whether the project is shown on the desktop after VeriStand opens it. This is only applicable if VeriStand is shown.
        /// </summary>
        [PropertyUIDisplay("OpenProjectStep.ShowProject")]
        public bool ShowProject
        {
            get { return this.showProject; }
            set
            {
                if (this.showProject != value)
                {
                    this.showProject = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("ShowProject"));
                }
            }
        }

        /// <summary>
        /// Runs on the sequence host. The outcome is taken from the error returned by GetIProject;
        /// this step never throws for a failed open.
        /// </summary>
        internal override void ExecuteStep(TestExecutionContext context)
        {
            base.ExecuteStep(context);

            DateTime startTime = DateTime.Now;

            //Use client notification to make a request to open the project.
            ClientAPI.Factory factory = new ClientAPI.Factory();
            Error error;
            // The user name and password are passed as given. For an unsecured project they are
            // ignored, so empty strings are fine.
            ClientAPI.IProject project = factory.GetIProject(context.Gateway, this.path, this.userName, this.password, out error);

            // Visible is set only after a successful open, because on error the project reference
            // cannot be relied on.
            if (this.showProject && !error)
            {
                project.Visible = true;
            }
            // The ATML test outcome is derived from the error, so a failed open is reported as a
            // failed step and not as an exception.
            Atml.Test result = new Atml.Test(error);

            //Store the start time, end time, outcome, and data.
            this.StoreResultData(result, startTime, DateTime.Now);

            //Notify the VeriStand sequence editor that this step has completed.
            OnExecuteStepCompleted(result);
        }

        /// <inheritdoc/>
        public override CompilationEvent[] CheckForErrors()
        {
            List<CompilationEvent> compilationEvents = new List<CompilationEvent>();

            // File.Exists returns false for an empty or null path. The default constructor's empty
            // path therefore always reports ProjectFileNotFound.
            if (!File.Exists(this.ProjectPath))
            {
                compilationEvents.Add(CompilationEvent.ProjectFileNotFound(this, this.ProjectPath));
            }
            return compilationEvents.ToArray();
        }

        // Allow VeriStand project files via relative paths to be openable from the Open Project step.
        internal override void OnSerializing()
        {
            // The path is made symbolic, relative to the sequence file's directory or the
            // VeriStand project directory, so that the saved file stays valid after it is moved.
            path = DirectoryUtilities.GetSymbolicPath(path, Path.GetDirectoryName(Root.FilePath), SpecialDirectories.VeriStandProjectPath);
            base.OnSerializing();
        }

        internal override void OnSerialized()
        {
            // After the save, the in-memory path is resolved back to absolute, because File.Exists
            // and GetIProject need a full path. The return value of TryGetFullPath is ignored, so
            // path takes whatever it yields.
            DirectoryUtilities.TryGetFullPath(path, Path.GetDirectoryName(Root.FilePath), out string absolutePath);
            path = absolutePath;
            base.OnSerialized();
        }

        internal override void OnDeserialized()
        {
            // The same resolution runs after load, so that relative paths read from disk become
            // absolute before the step is checked or run.
            DirectoryUtilities.TryGetFullPath(path, Path.GetDirectoryName(Root.FilePath), out string absolutePath);
            path = absolutePath;
            base.OnDeserialized();
        }
    }
}

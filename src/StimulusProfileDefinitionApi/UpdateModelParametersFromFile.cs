using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.StorageInterface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// Represents an action step that sets model paramters from a file.
    /// </summary>
    public class UpdateModelParametersFromFile : ActionStep
    {
        #region Fields

        string filePath = null;
        string aliasFile = null;
        string target = null;
        /// <summary>
        /// Stored as a character; Delimiter maps it to and from the enum, and any character other
        /// than tab or '=' reads back as Comma.
        /// </summary>
        char delimiter = '\t';
        bool allowTempVars = false;
        /// <summary>
        /// Delimiters used for the model parameter file
        /// </summary>
        public enum Delimiters
        {
            /// <summary>
            /// Use tab delimiter
            /// </summary>
            Tab,
            /// <summary>
            /// User equals delimiter
            /// </summary>
            Equals,
            /// <summary>
            /// Use comma delimiter
            /// </summary>
            Comma
        };

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateModelParametersFromFile"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public UpdateModelParametersFromFile(UpdateModelParametersFromFile node) : this()
        {
            Description = node.Description;
            ResXKey = node.ResXKey;
            // Copies through the property setters, so Target throws if the source's target is
            // empty; the property-changed events fire on the new instance.
            this.FilePath = node.FilePath;
            this.AliasFile = node.AliasFile;
            this.Target = node.Target;
            this.AllowTemporaryVariables = node.AllowTemporaryVariables;
            this.Delimiter = node.Delimiter;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateModelParametersFromFile"/> class.
        /// </summary>
        public UpdateModelParametersFromFile()
        {
            Uid = NationalInstruments.VeriStand.Internal.ResXKeys.UpdateModelParametersFromFile;
            // Default target; the setter refuses null or empty values, so a target is always set.
            this.Target = "Controller";
            this.delimiter = '\t';
            this.AllowTemporaryVariables = false;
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
            get { return "Update Model Parameters From File"; }
        }

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        /// <value>
        /// The file path.
        /// </value>
        [PropertyUIDisplay("ModelParamFile.Source")]
        [PathString("Model Parameter File", "*.txt;*.m")]
        public string FilePath
        {
            get { return filePath; }
            set
            {
                if (filePath != value)
                {
                    filePath = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("FilePath"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the alias file.
        /// </summary>
        /// <value>
        /// The alias file.
        /// </value>
        [PropertyUIDisplay("ParamAliasFile.Source")]
        [PathString("Text File", "*.txt")]
        public string AliasFile
        {
            get { return aliasFile; }
            set
            {
                if (aliasFile != value)
                {
                    aliasFile = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("AliasFile"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        /// <value>
        /// The target.
        /// </value>
        /// <exception cref="ArgumentNullException"></exception>
        [PropertyUIDisplay("ModelParamFile.Target")]
        public string Target
        {
            get { return target; }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Target");
                }
                if (target != value)
                {
                    target = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Target"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [allow temporary variables].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow temporary variables]; otherwise, <c>false</c>.
        /// </value>
        [PropertyUIDisplay("ModelParamFile.AllowTemporaryVariables")]
        public bool AllowTemporaryVariables
        {
            get { return allowTempVars; }
            // Unlike the other properties, no property-changed event is raised here.
            set {allowTempVars = value;}
        }

        /// <summary>
        /// Gets or sets the delimiter.
        /// </summary>
        /// <value>
        /// The delimiter.
        /// </value>
        [PropertyUIDisplay("ModelParamFile.Delimiter")]
        public Delimiters Delimiter
        {
            get {
                if (delimiter == '\t')
                {
                    return Delimiters.Tab;
                }
                else if (delimiter == '=')
                {
                    return Delimiters.Equals;
                }
                else
                {
                    return Delimiters.Comma;
                }
            }
            set 
            {
                if (value == Delimiters.Tab )
                {
                    delimiter = '\t';
                }
                else if (value == Delimiters.Equals)
                {
                    delimiter = '=';
                }
                else
                {
                    delimiter = ',';
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks for errors within the node hierarchy.
        /// </summary>
        /// <returns>Collection of compilation events</returns>
        public override CompilationEvent[] CheckForErrors()
        {
            List<CompilationEvent> events = new List<CompilationEvent>();
            // A path with no dot gives the whole path as the extension, e.g. "params" yields
            // "params".
            String extension = String.IsNullOrEmpty(FilePath) ? String.Empty : FilePath.Substring(FilePath.LastIndexOf('.') + 1);
            // .m files and an empty path are not parsed here, only checked for existence; every
            // other extension is parsed with the chosen delimiter.
            if (extension == "m" || String.IsNullOrEmpty(FilePath))
            {
                if (String.IsNullOrEmpty(FilePath) || !File.Exists(FilePath))
                {
                    events.Add(CompilationEvent.InvalidMFilePath(this));
                }
            }
            else
            {
                try
                {
                    // Parsing here reports the file's errors before a run.
                    mpp = new ModelParameterParser(FilePath, delimiter);
                    mpp.ParseFile();
                }
                catch (ParameterFileParseException e)
                {
                    // Only parse errors are reported as compilation events; any other exception
                    // leaves this method.
                    events.Add(CompilationEvent.ModelParameterFileParseError(this, e.Message));
                }
            }
            return events.ToArray();
        }
        
        internal override void OnSerializing()
        {
            // Transform absolute paths to symbolic paths so they are portable
            this.filePath = DirectoryUtilities.GetSymbolicPath(FilePath,
                Path.GetDirectoryName(Root.FilePath),
                SpecialDirectories.WorkspaceSystemDefinitionFileDirectory);

            base.OnSerializing();
        }

        internal override void OnSerialized()
        {
            // Transform symbolic path back into full paths before maintaining operation
            // Expand the relative component in to an absolute path if required
            string rootedFullPath;
            // OnSerialized restores the absolute path, so FilePath is symbolic only while
            // serialization is running.
            DirectoryUtilities.TryGetFullPath(FilePath, Path.GetDirectoryName(Root.FilePath), out rootedFullPath);
            this.filePath = rootedFullPath;

            base.OnSerialized();
        }

        internal override void OnDeserialized()
        {
            // Expand the relative component in to an absolute path if required
            string rootedFullPath;
            DirectoryUtilities.TryGetFullPath(FilePath, Path.GetDirectoryName(Root.FilePath), out rootedFullPath);
            this.filePath = rootedFullPath;

            base.OnDeserialized();
        }

        private ModelParameterParser mpp = null;

        /// <summary>
        /// Executes within the node hierarchy.
        /// </summary>
        /// <param name="context"></param>
        internal override void ExecuteStep(TestExecutionContext context)
        {
            DateTime now = System.DateTime.Now;
            Error error = Error.NoError;
            base.ExecuteStep(context);

            try
            {
                IModelManager2 mm2 = new Factory().GetIModelManager2(context.Gateway);
                // Same extension rule as CheckForErrors, so the two choose the same branch for a
                // given path.
                String extension = FilePath.Substring(FilePath.LastIndexOf('.') + 1);
                if (extension == "m")
                {
                    error = mm2.UpdateParametersFromFile(Target, new String[] { FilePath });
                }
                else
                {
                    // A parser parses once, so every run reads the file anew.
                    mpp = new ModelParameterParser(FilePath, delimiter);
                    mpp.ParseFile();
                    mpp.Target = Target;
                    mpp.AllowTemporaryVariables = AllowTemporaryVariables;
                    mpp.AliasFile = AliasFile;
                    String[] names;
                    DataArray[] arrays;
                    mpp.GetModelParameters(mm2, out names, out arrays);
                    error = mm2.SetParameterValues(Target, names, arrays);
                }
            }
            catch (Exception e)
            {
                // Any exception becomes the step error, so the step still completes and reports a
                // result.
                error = new Error(e);
            }

            //Add Parameters to Result
            Atml.Test result = new Atml.Test(error);
            // FilePath and Target are always recorded with the result, whether the update
            // succeeded or failed.
            result.Parameters = new Atml.Parameter[]
                {
                    new Atml.Parameter("Update Parameters From File", FilePath),
                    new Atml.Parameter("Target", Target)
                };
            this.StoreResultData(result, now, System.DateTime.Now);
            this.OnExecuteStepCompleted(result);
        }
    }
}

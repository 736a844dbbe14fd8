using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NationalInstruments.VeriStand.Atml;
using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.ClientAPI.Logging;

using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;

using DateTime = System.DateTime;
using DateTimeStyles = System.Globalization.DateTimeStyles;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// A step that symmetrically stops data logging with a StartLoggingStep.
    /// </summary>
    public class StopLoggingStep : ActionStep
    {
        private const string K_defaultConfiguration = "Log Configuration";
        /// <summary>
        /// Used to report a remote stop for a name that no StartLoggingStep registered in this
        /// context.
        /// </summary>
        private const ErrorCode K_configurationDoesNotExist = (ErrorCode)(-307865);
        private string configurationName;
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public StopLoggingStep(string configurationName)
        {
            // Set straight to the field, so constructing the step raises no change event.
            this.configurationName = configurationName;
            Uid = ResXKeys.StopLogging;
        }

        /// <summary>
        /// For Serialization only.
        /// </summary>
        public StopLoggingStep()
            : this(K_defaultConfiguration)
        {
        }

        /// <summary>
        /// Copies the data from an existing step and generates a new step with a new guid.
        /// </summary>
        /// <param name="node"></param>
        public StopLoggingStep(StopLoggingStep node)
            : base(node)
        {
            configurationName = node.configurationName;
        }

        /// <summary>
        /// Gets the step name.
        /// </summary>
        /// <value>The name of the step.</value>
        public override string StepName
        {
            get { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Stop Log: {0}", configurationName); }
        }

        /// <summary>
        /// Gets or sets the configuration name.
        /// </summary>
        /// <value>The name of the configuration.</value>
        [PropertyUIDisplay("Log.ConfigurationName")]
        public string ConfigurationName
        {
            get { return configurationName; }
            set
            {
                if (configurationName != value)
                {
                    configurationName = value;
                    OnPropertyChanged(this,
                        new System.ComponentModel.PropertyChangedEventArgs("ConfigurationName"));
                }
            }
        }

        /// <summary>
        /// This step is never protected from removal.
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        internal override bool CheckRemoveProtection(int Index)
        {
            return false;
        }

        /// <summary>
        /// No children for this step.
        /// </summary>
        internal override bool IsChildTypeInsertableAt(int index, Type type) { return false; }

        internal override void ExecuteStep(TestExecutionContext context)
        {
            // A little preparation before executing step
            base.ExecuteStep(context);
            DateTime timeStart = DateTime.Now;
            Factory f = new Factory();
            IDataLogging iDl = f.GetIDataLogging(context.Gateway);
            string[] tempFilePaths;
            Error error;
            Atml.Test resultPayload;

            if (context.IsGatewayRemote)
            {
                // This is remote mode that supports segmenting so we must stop the data logging session
                // and stream the files off to the host because this implementation technically changes
                // its paths at runtime on the RT target.
                error = iDl.StopDataLoggingSession(configurationName, false, out tempFilePaths);
                if (!error.IsError)
                {
                    string destinationFileName;
                    // The local folder comes from the path recorded by the matching
                    // StartLoggingStep; with no record, nothing is downloaded.
                    if (context.TryGetLogConfigurationFilePath(configurationName, out destinationFileName))
                    {
                        string downloadFolder = Path.GetDirectoryName(destinationFileName);
                        Error[] individualFileErrors;
                        //Download the log file(s)
                        error = iDl.DownloadLogFiles(configurationName, tempFilePaths, downloadFolder, out individualFileErrors);

                        // Fix up the file path for each file to get the local path of the downloaded file, and
                        // combine the individual file errors into the overall error.
                        for (int i = 0; i < tempFilePaths.Length; i++)
                        {
                            // The paths from the target, relative or absolute, are made local so the
                            // reported parameters point at the downloaded copies.
                            tempFilePaths[i] = Path.Combine(downloadFolder, Path.GetFileName(tempFilePaths[i]));
                            // The individual errors are merged in, so a single failed file marks
                            // the whole step as failed.
                            error |= individualFileErrors[i];
                        }
                    }
                    else
                    {
                        error = new Error(K_configurationDoesNotExist, configurationName);
                    }
                }

                // Lastly clear the DL session so it can be used again later.
                error |= iDl.ClearDataLoggingSession(configurationName);
            }
            else
            {
                // This is local mode or integrated mode (no need to download) so we just need to stop the session.
                error = iDl.StopDataLoggingSession(configurationName, out tempFilePaths);
            }
            resultPayload = new Atml.Test(error);

            // Assumes the stop call always sets tempFilePaths, even on failure.
            if (tempFilePaths.Any())
            {
                var parameters = new List<Parameter>();
                int i = 0;
                foreach (string tempFilePath in tempFilePaths)
                {
                    var p = new Parameter();
                    // IDs count up from 1, e.g. LogFile.1, LogFile.2, one for each segment file.
                    p.ID = string.Format(CultureInfo.CurrentCulture, "LogFile.{0}", ++i);
                    p.name = "Log File";
                    p.Reference = new Document(tempFilePath);
                    parameters.Add(p);
                }
                resultPayload.Parameters = parameters.ToArray();
            }

            StoreResultData(resultPayload, timeStart, DateTime.Now);
            if (!error)
            {
                // Unregistered only on success, so a failed stop leaves the entry, and a later
                // start with the same name would then throw.
                context.RemoveLogConfiguration(configurationName);
            }
            OnExecuteStepCompleted(resultPayload);
        }

        /// <summary>
        /// Checks for errors in the step.
        /// </summary>
        /// <returns>An array of the compilation events.</returns>
        public override CompilationEvent[] CheckForErrors()
        {
            // This finds all StopLoggingSteps and makes sure there is a StartLogging step to match up with it.
            List<CompilationEvent> events = new List<CompilationEvent>();
            // Only checks that a start step with the name exists somewhere in the tree, not that
            // it runs earlier.
            if (Root.FindAllRecursive<StartLoggingStep>(x => x.ConfigurationName == ConfigurationName).Length == 0)
                events.Add(CompilationEvent.InvalidLoggingConfigurationName(this, ConfigurationName));
            return events.ToArray();
        } 
    }
}

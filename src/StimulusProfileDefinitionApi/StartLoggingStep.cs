/*
 * Defines a stimulus-profile action step that starts a named data-logging session. Its settings
 * live in fields behind properties that raise PropertyChanged only when a value actually changes,
 * and its children are LogChannelGroup nodes exposed through ChannelGroups. ExecuteStep does the
 * work in this order: it resolves the file path against the context's results directory, builds a
 * TdmsLogFile with channel groups and metadata properties, and maps the trigger and segmenting
 * options onto a DataLoggingSpecification. It then starts the session through the gateway's
 * IDataLogging and, on success, records the configuration name and path in the
 * TestExecutionContext, where StopLoggingStep looks them up. CheckForErrors reports duplicate
 * configuration names across the profile, an empty channel set, segmenting without timestamping,
 * and negative trigger durations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Xml.Serialization;
using NationalInstruments.VeriStand.Atml;
using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.ClientAPI.Logging;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using DateTime = System.DateTime;
using DateTimeStyles = System.Globalization.DateTimeStyles;
using StringBuilder = System.Text.StringBuilder;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// A step that starts logging data to a specified filepath.
    /// </summary>
    public class StartLoggingStep : ActionStep
    {
        /// <summary>
        /// Default file name for the parameterless constructor; it is relative, so ExecuteStep
        /// resolves it against the context's results directory.
        /// </summary>
        private const string DEFAULTFILE = @"Log File.tdms";
        private const string DEFAULTCFGNAME = @"Log Configuration";

        /// <summary>
        /// Names of the file-level properties that ExecuteStep writes into every TDMS file this
        /// step creates.
        /// </summary>
        private const string PROP_OPERATOR = @"Operator";
        private const string PROP_UUT = @"UUT";
        private const string PROP_RESULTFILE = @"Result File";
        private const string PROP_TESTPROJ = @"Stimulus Profile";
        private const string PROP_TESTPROJVER = @"Stimulus Profile Version";

        private string configurationName;
        private string filePath;
        private LogFileSegmentingOptions logFileSegmentingOptions;
        /// <summary>
        /// Selects the start and stop trigger pair in ExecuteStep; a value outside the three
        /// handled cases makes ExecuteStep throw.
        /// </summary>
        private LogInfo.trigger trigger;
        private SystemDefinitionChannelResource triggerChannel;
        /// <summary>
        /// The limits are passed to both InRangeTrigger objects and are ignored when the trigger is
        /// TrigNone.
        /// </summary>
        private double highLimit;
        private double lowLimit;
        private bool replaceFile;
        private double rate;
        private bool timestamp;
        private double preTriggerDuration;
        private double postTriggerDuration;
        /// <summary>
        /// Segment size in bytes, read only by the SizeLimit segmenting option.
        /// </summary>
        private ulong size;

        /// <summary>
        /// Default constructor
        /// </summary>
        public StartLoggingStep(string configurationName, string filePath, double rate)
        {
            // Most values go through the property setters, which compare with the current field
            // and raise a change notification when they differ; rate is written to its field
            // directly and raises none.
            ConfigurationName = configurationName;
            FilePath = filePath;
            this.rate = rate;

            Uid = ResXKeys.StartLogging;
            TriggerCondition = LogInfo.trigger.TrigNone;
            // Gives triggerChannel a non-null value from the start, because the copy constructor
            // calls Clone on it and ExecuteStep reads its Channel whenever a trigger is set.
            TriggerChannel = new SystemDefinitionChannelResource(string.Empty);
            highLimit = 100;
            lowLimit = 0;
            ReplaceFile = false;
            TimestampFile = false;
            PreTriggerDuration = 0;
            PostTriggerDuration = 0;
            LogFileSegmentingOptions = LogFileSegmentingOptions.DoNotSegment;
            // 10,000,000 bytes, used only when LogFileSegmentingOptions is SizeLimit.
            Size = 10000000; //10MB
        }

        /// <summary>
        /// Copies the data from an existing step and generates a new step with a new guid.
        /// </summary>
        /// <param name="node"></param>
        public StartLoggingStep(StartLoggingStep node)
            : base(node)
        {
            ConfigurationName = node.configurationName;
            FilePath = node.filePath;
            rate = node.rate;
            TriggerCondition = node.trigger;
            // The setter stores a Clone of the assigned value and subscribes to it, so changes
            // inside the stored channel resource are reported as TriggerChannel changes on this
            // step.
            TriggerChannel = node.triggerChannel.Clone() as SystemDefinitionChannelResource;
            highLimit = node.highLimit;
            lowLimit = node.lowLimit;
            ReplaceFile = node.replaceFile;
            TimestampFile = node.timestamp;
            PreTriggerDuration = node.PreTriggerDuration;
            PostTriggerDuration = node.PostTriggerDuration;
            LogFileSegmentingOptions = node.LogFileSegmentingOptions;
            Size = node.Size;
        }

        /// <summary>
        /// For XML deserialization only
        /// </summary>
        public StartLoggingStep()
            : this(DEFAULTCFGNAME, DEFAULTFILE, 100)
        {
        }

        /// <summary>
        /// Gets the step name.
        /// </summary>
        /// <value>The name of the step.</value>
        public override string StepName
        {
            get
            {
                // For example, configurationName "Log Configuration" gives "Start Log: Log
                // Configuration"; InvariantCulture keeps the text independent of the machine's
                // culture.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Start Log: {0}", configurationName);
            }
        }

        /// <summary>
        /// Gets or sets the configuration name.
        /// </summary>
        /// <value>The name of the configuration.</value>
        [PropertyUIDisplay("Log.ConfigurationName")]
        public string ConfigurationName
        {
            get
            {
                return configurationName;
            }
            set
            {
                // Assigning the value already held raises no PropertyChanged event; the other
                // setters follow the same rule.
                if (configurationName != value)
                {
                    configurationName = value;
                    OnPropertyChanged(this,
                        new System.ComponentModel.PropertyChangedEventArgs("ConfigurationName"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the file path to save results.
        /// </summary>
        [PathString(@"TDM Streaming File", @"*.tdms", true)]
        [PropertyUIDisplay("StartLoggingStep.FilePath")]
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                if (filePath != value)
                {
                    filePath = value;
                    OnPropertyChanged(this,
                        new System.ComponentModel.PropertyChangedEventArgs("FilePath"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the rate that logs will be taken.
        /// </summary>
        [PropertyUIDisplay("StartLoggingStep.Rate")]
        public double Rate
        {
            get
            {
                return rate;
            }
            set
            {
                if (rate != value)
                {
                    rate = value;
                    OnPropertyChanged(this,
                        new System.ComponentModel.PropertyChangedEventArgs("Rate"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the triggering scheme.
        /// </summary>
        [PropertyUIDisplay("StartLoggingStep.TriggerChannel")]
        public SystemDefinitionChannelResource TriggerChannel
        {
            get
            {
                return triggerChannel;
            }
            set
            {
                // Reference comparison: reassigning the same instance is ignored, but an equal yet
                // distinct resource is stored again and raises a notification.
                if (!ReferenceEquals(triggerChannel, value))
                {
                    if (triggerChannel != null)
                    {
                        // Detaches from the old instance so its later changes no longer raise
                        // TriggerChannel on this step.
                        triggerChannel.PropertyChanged -= PropertyChangedForwarding_TriggerChannel;
                    }
                    // The caller's object is not stored; Clone is called on value directly, so a
                    // null value throws a NullReferenceException.
                    triggerChannel = value.Clone() as SystemDefinitionChannelResource;
                    // Forwards any change inside the channel resource through
                    // PropertyChangedForwarding_TriggerChannel.
                    triggerChannel.PropertyChanged += PropertyChangedForwarding_TriggerChannel;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TriggerChannel"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the trigger condition.
        /// </summary>
        [PropertyUIDisplay("StartLoggingStep.TriggerCondition")]
        public LogInfo.trigger TriggerCondition
        {
            get
            {
                return trigger;
            }
            set
            {
                if (trigger != value)
                {
                    trigger = value;
                    OnPropertyChanged(this,
                        new System.ComponentModel.PropertyChangedEventArgs("TriggerCondition"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the high limit.
        /// </summary>
        /// <value>The high limit.</value>
        [PropertyUIDisplay("StartLoggingStep.HighLimit")]
        public double HighLimit
        {
            get
            {
                return highLimit;
            }
            set
            {
                if (highLimit != value)
                {
                    highLimit = value;
                    OnPropertyChanged(this,
                        new System.ComponentModel.PropertyChangedEventArgs("HighLimit"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the low limit.
        /// </summary>
        /// <value>The low limit.</value>
        [PropertyUIDisplay("StartLoggingStep.LowLimit")]
        public double LowLimit
        {
            get
            {
                return lowLimit;
            }
            set
            {
                if (lowLimit != value)
                {
                    lowLimit = value;
                    OnPropertyChanged(this,
                        new System.ComponentModel.PropertyChangedEventArgs("LowLimit"));
                }
            }
        }

        [PropertyUIDisplay("StartLoggingStep.ReplaceFile")]
        public bool ReplaceFile
        {
            get { return replaceFile; }
            set
            {
                if (replaceFile != value)
                {
                    replaceFile = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ReplaceFile"));
                }
            }
        }

        [PropertyUIDisplay("StartLoggingStep.TimestampFile")]
        public bool TimestampFile
        {
            get { return timestamp; }
            set
            {
                if (timestamp != value)
                {
                    timestamp = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TimestampFile"));
                }
            }
        }

        /// <summary>
        /// Used internally for the PC StimulusProfile Editor.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(@"ChannelGroup")]
        public LogChannelGroup[] ChannelGroups
        {
            get
            {
                // Each call builds a new array from the current child nodes; the cast relies on
                // IsChildTypeInsertableAt admitting only LogChannelGroup children.
                List<LogChannelGroup> cgs = new List<LogChannelGroup>();
                foreach (BaseNode node in GetChildren())
                    cgs.Add((LogChannelGroup) node);
                return cgs.ToArray();
            }
            set
            {
                // Replaces every child, which XML deserialization relies on; a null array leaves
                // the step with no channel groups.
                ClearChildren();
                if (value != null)
                    foreach (LogChannelGroup channelGroup in value)
                        AppendChild(channelGroup);
            }
        }

        /// <summary>
        /// Gets or sets PreTriggerDuration. Used when a trigger condition is set.
        /// </summary>
        [PropertyUIDisplay("StartLoggingStep.PreTriggerDuration")]
        public double PreTriggerDuration
        {
            get { return preTriggerDuration; }
            set
            {
                if (preTriggerDuration != value)
                {
                    preTriggerDuration = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PreTriggerDuration"));
                }
            }
        }

        /// <summary>
        /// Gets or sets PostTriggerDuration. Used when a trigger condition is set.
        /// </summary>
        [PropertyUIDisplay("StartLoggingStep.PostTriggerDuration")]
        public double PostTriggerDuration
        {
            get { return postTriggerDuration; }
            set
            {
                if (postTriggerDuration != value)
                {
                    postTriggerDuration = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PostTriggerDuration"));
                }
            }
        }

        /// <summary>
        /// Gets or sets how the log file is segmented.
        /// </summary>
        [PropertyUIDisplay("StartLoggingStep.LogFileSegmentingOptions")]
        public LogFileSegmentingOptions LogFileSegmentingOptions
        {
            get { return logFileSegmentingOptions; }
            set
            {
                if (logFileSegmentingOptions != value)
                {
                    logFileSegmentingOptions = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("LogFileSegmentingOptions"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the log file, in bytes, when using the size limit segmenting option.
        /// </summary>
        [PropertyUIDisplay("StartLoggingStep.Size")]
        public ulong Size
        {
            get
            {
                return size;
            }
            set
            {
                if (size != value)
                {
                    size = value;
                    OnPropertyChanged(this,
                        new System.ComponentModel.PropertyChangedEventArgs("Size"));
                }
            }
        }

        #region Overrides

        internal override bool CheckRemoveProtection(int index)
        {
            // This step is never protected from removal, whatever the index.
            return false;
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            // Accepts only the exact LogChannelGroup type, not subclasses, because of the ==
            // comparison; index may equal Children.Count, which means appending at the end.
            return ((type == typeof (LogChannelGroup)) && (!type.IsAbstract) && (index >= 0) && (index <= Children.Count));
        }

        #endregion

        public void AddChannelGroup(LogChannelGroup channelGroup)
        {
            // Adds the group at the end, after any existing groups.
            AppendChild(channelGroup);
        }

        public void RemoveChannelGroup(string channelGroupName)
        {
            // Removes the group that Find returns for that name; a name with no match leaves the
            // children unchanged.
            LogChannelGroup cg = Find<LogChannelGroup>(x => x.Name == channelGroupName);
            if (cg != null)
                RemoveChild(cg);
        }

        /// <summary>
        /// Relative paths are resolved against baseDir. With timestamp, a placeholder pattern goes
        /// before the extension, e.g. "/R/Log File.tdms" becomes "/R/Log File
        /// ({Month}-{Day}-{Year}-{Hour}-{Minute}-{Second}).tdms"; the logging service fills it in.
        /// </summary>
        private static string GenerateBaseFilePath(string path, string baseDir, bool timestamp)
        {
            // For example, path "Log File.tdms" with baseDir "C:\Results" becomes "C:\Results\Log
            // File.tdms"; a rooted path is used unchanged.
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(baseDir, path);
            }
            if (timestamp)
            {
                StringBuilder sb = new StringBuilder(Path.GetDirectoryName(path));
                // The separator is added only when there is a directory part, so a bare file name
                // does not gain a leading separator.
                if (sb.Length > 0)
                {
                    sb.Append(Path.DirectorySeparatorChar);
                }
                sb.Append(Path.GetFileNameWithoutExtension(path));
                sb.Append(@" ({Month}-{Day}-{Year}-{Hour}-{Minute}-{Second})");
                sb.Append(Path.GetExtension(path));
                path = sb.ToString();
            }
            return path;
        }

        internal override void ExecuteStep(TestExecutionContext context)
        {
            // A little preparation before executing step
            base.ExecuteStep(context);
            // Taken after the base preparation and passed with the end time to StoreResultData.
            DateTime timeStart = DateTime.Now;

            // Computed once, and the same string is given to the TDMS file, the context
            // registration and the result parameter, so StopLoggingStep downloads into the folder
            // of this exact path.
            string logFilePath = GenerateBaseFilePath(filePath, context.ResultsDirectory, timestamp);
            // replaceFile decides whether an existing file at this path is replaced or appended
            // to.
            TdmsLogFile logFile = new TdmsLogFile(logFilePath, (replaceFile ? FileConflictOperation.ReplaceFile : FileConflictOperation.AppendToFile));
            logFile.Description = Description;

            foreach (LogChannelGroup cg in ChannelGroups)
            {
                // Each configured group and its channels are copied into the TDMS layout, with the
                // channel path passed as both arguments of AddChannel.
                TdmsChannelGroup tdmsGroup = logFile.AddChannelGroup(cg.Name);
                tdmsGroup.Description = cg.Description;
                foreach (SystemDefinitionChannelResource cr in cg.Channels)
                {
                    tdmsGroup.AddChannel(cr.Channel, cr.Channel);
                }
            }

            // Operator is the Windows account name of the process running the step, not a value
            // configured on the step.
            logFile.AddProperty(PROP_OPERATOR, TdmsPropertyDataType.String, WindowsIdentity.GetCurrent().Name);
            logFile.AddProperty(PROP_RESULTFILE, TdmsPropertyDataType.String, context.ResultFilePath);
            logFile.AddProperty(PROP_UUT, TdmsPropertyDataType.String, context.UUTSerialNumber);
            // The cast requires the root of this step's tree to be a StimulusProfile; any other
            // root throws InvalidCastException here, before the session starts.
            StimulusProfile profile = (StimulusProfile)Root;
            logFile.AddProperty(PROP_TESTPROJ, TdmsPropertyDataType.String, profile.FilePath);
            logFile.AddProperty(PROP_TESTPROJVER, TdmsPropertyDataType.String, profile.Version.ToString());

            // Create the DataLoggingSpecification
            DataLoggingSpecification dls = new DataLoggingSpecification(logFile);
            // The two threshold modes use the same channel and limits and differ only in the final
            // argument, which is swapped between the start and stop triggers.
            switch (trigger)
            {
                case LogInfo.trigger.TrigNone:
                    dls.StartTrigger = new DefaultTrigger(true);
                    dls.StopTrigger = new DefaultTrigger(false);
                    break;
                case LogInfo.trigger.SingleThreshold:
                    dls.StartTrigger = new InRangeTrigger(triggerChannel.Channel, lowLimit, highLimit, false);
                    dls.StopTrigger = new InRangeTrigger(triggerChannel.Channel, lowLimit, highLimit, true);
                    break;
                case LogInfo.trigger.ThresholdWindow:
                    dls.StartTrigger = new InRangeTrigger(triggerChannel.Channel, lowLimit, highLimit, true);
                    dls.StopTrigger = new InRangeTrigger(triggerChannel.Channel, lowLimit, highLimit, false);
                    break;
                default:
                    // An unhandled trigger value throws here, so no logging session is started.
                    throw new NotImplementedException("Invalid triggering option");
            }

            // With TrigNone the stored durations are not applied, which matches CheckForErrors
            // validating them only when a trigger is set.
            if (trigger != LogInfo.trigger.TrigNone)
            {
                dls.PreTriggerDuration = preTriggerDuration;
                dls.PostTriggerDuration = postTriggerDuration;
            }

            // Logging uses the step's own Rate instead of the target rate, and the triggers may
            // fire more than once per session.
            dls.LogDataAtTargetRate = false;
            dls.CustomRate = rate;
            dls.Retriggerable = true;

            // Only DoNotSegment and SizeLimit force SegmentFileOnTrigger to false; OnStartTrigger
            // starts a new file on each start trigger.
            switch (LogFileSegmentingOptions)
            {
                case LogFileSegmentingOptions.DoNotSegment:
                    dls.SegmentingSpecification = new SegmentingSpecification();
                    dls.SegmentFileOnTrigger = false;  // must always be false with this segmenting option
                    break;

                case LogFileSegmentingOptions.OnStartTrigger:
                    dls.SegmentingSpecification = new SegmentingSpecification();
                    dls.SegmentFileOnTrigger = true;
                    break;

                case LogFileSegmentingOptions.SizeLimit:
                    // Size is passed through unchanged in bytes.
                    dls.SegmentingSpecification = new FootprintSegmentingSpecification(
                        -1, // all
                        Size,
                        2000);
                    dls.SegmentFileOnTrigger = false; // must always be false with this segmenting option
                    break;

                default:
                    throw new NotImplementedException("Invalid segmenting option.");
            }

            // For a remote gateway the target writes temporary files, which StopLoggingStep later
            // downloads into the directory of the path recorded in the context.
            if (context.IsGatewayRemote)
            {
                dls.CreateTemporaryLogFiles = true;
            }

            Factory f = new Factory();
            IDataLogging idl = f.GetIDataLogging(context.Gateway);
            // A failure to start comes back as an Error value rather than an exception, and the
            // step result is built from it.
            Error error = idl.StartDataLoggingSession(configurationName, dls);
            // Create the atml.Test to return.
            Atml.Test resultPayload = new Atml.Test(error);
            StoreResultData(resultPayload, timeStart, DateTime.Now);

            // Registration happens only on success; AddLogConfiguration uses Dictionary.Add, so
            // starting a configuration name that is still registered throws ArgumentException
            // until a successful StopLoggingStep removes it.
            if (!error)
            {
                context.AddLogConfiguration(configurationName, logFilePath);
            }

            // Create a parameter for the name of the log file that was created
            resultPayload.Parameters = new Atml.Parameter[1];
            resultPayload.Parameters[0] = new Atml.Parameter();
            resultPayload.Parameters[0].ID = Id + ".LogFile";
            resultPayload.Parameters[0].name = "Log File";
            // Reports the rooted path that was used.
            resultPayload.Parameters[0].Reference = new Atml.Document(logFilePath);
            // The completion event is raised last, after the result data and parameters have been
            // set.
            OnExecuteStepCompleted(resultPayload);
        }

        /// <summary>
        /// Checks for errors in the step.
        /// </summary>
        /// <returns>An array of the compilation events.</returns>
        public override CompilationEvent[] CheckForErrors()
        {
            // Find all StartLoggingSteps and make sure no other have the same name.
            StartLoggingStep[] steps = Root.FindAllRecursive<StartLoggingStep>(x => x.ConfigurationName == ConfigurationName);
            List<CompilationEvent> events = new List<CompilationEvent>();

            if (steps.Length > 1)
                events.Add(CompilationEvent.DuplicateLoggingConfigurationNames(this, ConfigurationName, steps.Length));

            // Having no groups and having only empty groups both give a total of 0 and produce the
            // same empty-configuration event.
            int channelCount = 0;
            foreach (LogChannelGroup channelGroup in ChannelGroups)
                channelCount += channelGroup.Channels.Length;

            if (channelCount == 0)
                events.Add(CompilationEvent.EmptyLoggingConfiguration(this, ConfigurationName));

            // Any segmenting option other than DoNotSegment without TimestampFile produces the
            // warning.
            if (LogFileSegmentingOptions != LogFileSegmentingOptions.DoNotSegment && !TimestampFile)
            {
                // Provide a recommendation to users to timestamp their files if segmenting so segmented files don't append onto
                // existing files.
                events.Add(CompilationEvent.TimestampSegmentWarning(this));
            }

            // Durations are checked only when a trigger is set, because ExecuteStep ignores them
            // otherwise.
            if (trigger != LogInfo.trigger.TrigNone)
            {
                if (PreTriggerDuration < 0)
                {
                    events.Add(CompilationEvent.NegativePreTriggerDuration(this));
                }
                if (PostTriggerDuration < 0)
                {
                    events.Add(CompilationEvent.NegativePostTriggerDuration(this));
                }
            }

            // Returns an empty array when no problem is found.
            return events.ToArray();
        }

        void PropertyChangedForwarding_TriggerChannel(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Raises the nested change as a change of the TriggerChannel property, with this step
            // rather than the channel resource as the sender.
            OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TriggerChannel"));
        }
    }
}

/*
 * Models a real-time sequence as a tree whose root holds three sections, references, variables and
 * code, kept at fixed child indices 0, 1 and 2. An instance is built empty, built with a typed
 * return variable, or loaded from a file. A file with the .nivsseq extension is deserialized by a
 * static XML serializer that the static constructor configures with version, schema and mutation
 * data. Any other file is parsed into stimulus, fault and check channels, and the code generates
 * parameters, local variables and timed while loops from them, wrapping the loops in a Multitask
 * when there is not exactly one. Generated names are built by joining static tag strings, read
 * from resources, to channel identifiers. Saving increments the build number and serializes the
 * whole tree; equality, compilation and the subsequence searches work on the three sections.
 */
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Globalization;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using System.Text;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents a root real-time sequence model.
    /// </summary>
    [Serializable]
    [XmlRoot("RealTimeSequence")]
    public class RealTimeSequence : RootNode, IEquatable<RealTimeSequence>
    {

        #region Private and Internal Fields

        /// <summary>
        /// Index of the references section.
        /// </summary>
        internal const int ReferenceIndex = 0;

        /// <summary>
        /// Index of the variable section.
        /// </summary>
        internal const int VariablesIndex = 1;

        /// <summary>
        /// Index of the code section.
        /// </summary>
        internal const int CodeIndex = 2;

        /// <summary>
        /// File format version that the default constructor stamps on new sequences and that
        /// ReadSequenceFile demands, by exact equality, of a deserialized file.
        /// </summary>
        private static XMLVersionInfo currentVersion;
        /// <summary>
        /// One serializer is shared by every instance; the static constructor sets its version and
        /// warning texts once, before any instance can use it.
        /// </summary>
        private static XMLSerializerUtils<RealTimeSequence> serializer;

        /// <summary>
        /// Pack URI of the embedded schema, passed to DeserializeFrom together with the version
        /// tag, mutation versions and mutation files when a .nivsseq file is read.
        /// </summary>
        private const string SchemaPath = @"pack://application:,,,/NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;component/Sequence Definition.xsd";
        
        // Mutation XSL Paths.
        private static string mutationXSLDirectory;
        /// <summary>
        /// Name of the version element in the file; the same string is handed to both the
        /// serializer setup and DeserializeFrom.
        /// </summary>
        private static string fileFormatVersionTag;
        /// <summary>
        /// Versions and matching resource names handed to DeserializeFrom as a pair; both arrays
        /// are filled only in the static constructor.
        /// </summary>
        private static XMLVersionInfo[] mutationVersions;
        private static string[] mutationFiles;

        //Names for the local variables of the real-time sequence
        private static string checkTag;
        /// <summary>
        /// checkTag and faultTag are put in front of a channel identifier, for example faultTag +
        /// X; stimulusFaultLoopTag serves as a loop tag on its own; the other tags are appended
        /// after a channel identifier or loop tag, so the generated names of different channels
        /// differ only by their identifier part.
        /// </summary>
        private static string completeTag;
        private static string currentIndexTag;
        private static string currentSequenceTimeTag;
        private static string expectedValueArrayTag;
        private static string faultTag;
        private static string firstTimeStampOccurredTag;
        private static string lastIndexTag;
        private static string maximumValueTag;
        private static string minimumValueTag;
        private static string negativeToleranceTag;
        private static string positiveToleranceTag;
        private static string resultTag;
        private static string stateArrayTag;
        private static string stimulusFaultLoopTag;
        private static string taskTag;
        private static string timestampArrayTag;
        private static string valueArrayTag;
        private static string withinToleranceTag;
        
        // Used for calculating sequence time for both index and comparison
        private static string initialSequenceTimeTag;
        /// <summary>
        /// Name of the Boolean return variable of a generated sequence; it starts true and every
        /// check loop ANDs its per-sample result into it.
        /// </summary>
        private static string pass;
        /// <summary>
        /// Text of the call that reads the current sequence time; the generated code subtracts
        /// initialSequenceTimeTag from it to get the time elapsed since Setup ran.
        /// </summary>
        private static string seqtimeusFunctionCallTag;
        /// <summary>
        /// Sticky flag read by SaveSequence; while it is true, saving throws.
        /// </summary>
        private bool isInternallyModified;
        /// <summary>
        /// Defaults to true for every constructor that does not take the flag; the file constructor
        /// overwrites it before parsing so that SequenceFileParser receives the caller's choice.
        /// </summary>
        private bool loadedForExecution = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once, before the first instance or static member is used. currentVersion and
        /// fileFormatVersionTag must be assigned before SetFileFormatVersion reads them.
        /// </summary>
        static RealTimeSequence()
        {
            fileFormatVersionTag = ResXKeys.RTSVersionInternalName;
            // Each part is parsed from a resource string; a non-numeric value would make this type
            // initializer throw, and every later use of the class would then fail with a
            // TypeInitializationException.
            currentVersion = new XMLVersionInfo(uint.Parse(ResXKeys.RTSVersionMajor),
                                                uint.Parse(ResXKeys.RTSVersionMinor),
                                                uint.Parse(ResXKeys.RTSVersionFix),
                                                uint.Parse(ResXKeys.RTSVersionBuild));

            mutationVersions = Utilities.MutationVersions;

            // Build Mutation File Arrays
            mutationFiles = new[] { 
                ResXKeys.RTSVersionInternalName,
                ResXKeys.RTSVersionMajorInternalName, 
                ResXKeys.RTSVersionMinorInternalName,
                ResXKeys.RTSVersionFixInternalName,
                ResXKeys.RTSVersionBuildInternalName };

            // The serializer is created only after the version data above exists, because
            // SetFileFormatVersion is given that data right away.
            serializer = new XMLSerializerUtils<RealTimeSequence>();
            serializer.SetFileFormatVersion(fileFormatVersionTag, currentVersion);
            serializer.SetWarnings(ResXKeys.RTSFileFormatVersionMismatchWarning,
                                   ResXKeys.RTSSchemaMismatchWarning);

            // Tags for compilation.
            checkTag = ResXKeys.RtsCheckTag;
            // All generated-code tags are read from resources once here; later code only
            // concatenates them and never reassigns them.
            completeTag = ResXKeys.RtsCompleteTag;
            currentIndexTag = ResXKeys.RtsCurrentIndexTag;
            currentSequenceTimeTag = ResXKeys.RtsCurrentSequenceTimeTag;
            expectedValueArrayTag = ResXKeys.RtsExpectedValueArrayTag;
            faultTag = ResXKeys.RtsFaultTag;
            firstTimeStampOccurredTag = ResXKeys.RtsFirstTimeStampOccuredTag;
            lastIndexTag = ResXKeys.RtsLastIndexTag;
            maximumValueTag = ResXKeys.RtsMaximumValueTag;
            minimumValueTag = ResXKeys.RtsMinimumValueTag;
            negativeToleranceTag = ResXKeys.RtsNegativeToleranceTag;
            positiveToleranceTag = ResXKeys.RtsPositiveToleranceTag;
            resultTag = ResXKeys.RtsResultTag;
            stateArrayTag = ResXKeys.RtsStateArrayTag;
            stimulusFaultLoopTag = ResXKeys.RtsStimulusFaultLoopTag;
            taskTag = ResXKeys.RtsTaskTag;
            timestampArrayTag = ResXKeys.RtsTimestampArrayTag;
            valueArrayTag = ResXKeys.RtsValueArrayTag;
            withinToleranceTag = ResXKeys.RtsWithinToleranceTag;
          
            // Used for calculating sequence time for both index and comparison
            initialSequenceTimeTag = ResXKeys.RtsInitialSequenceTimeTag;
            // pass, initialSequenceTimeTag and seqtimeusFunctionCallTag are shared by every loop
            // that CreateSequenceFromFile emits.
            pass = ResXKeys.RtsPassTag;
            seqtimeusFunctionCallTag = ResXKeys.RtsSeqtimeusFunctionCallTag;
        }

        /// <summary>
        /// Creates a new instance of the real-time sequence.
        /// </summary>
        public RealTimeSequence()
        {
            FileFormatVersion = currentVersion;
            Version = new XMLVersionInfo(1, 0, 0, 0);
            // The sections go in at 0, 1 and 2 in that order, matching ReferenceIndex,
            // VariablesIndex and CodeIndex, so the typed properties below can cast whatever
            // GetChild returns at those indices.
            InsertAndLinkChild(ReferenceIndex, new References());
            InsertAndLinkChild(VariablesIndex, new Variables());
            InsertAndLinkChild(CodeIndex, new Code());
            Uid = ResXKeys.RTSequence;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="node"></param>
        public RealTimeSequence(RealTimeSequence node)
            : base(node)
        {
            // Only loadedForExecution is copied here; isInternallyModified keeps its default of
            // false, so a copy can be saved even when the source could not.
            loadedForExecution = node.loadedForExecution;
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="returnVariableIdentifier">
        /// The valid identifer for the return variable.
        /// Specifying this string in the method signature, makes the method signature defined as "Method 
        /// Returns a Single Value of DataType value type."
        /// </param>
        /// <param name="returnValue">The default value of the return variable.</param>
        /// <exception cref="ArgumentNullException"><paramref name="returnValue"/> is a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentException"><paramref name="returnVariableIdentifier"/> is an invalid identifier.</exception>
        public RealTimeSequence(string returnVariableIdentifier, DataValue returnValue): this()
        {
            // The null check on the value comes before the identifier check, so a call with both
            // arguments bad reports ArgumentNullException.
            if (returnValue == null)
            {
                throw new ArgumentNullException("returnValue");
            }
            if (!Utilities.IsValidIdentifier(returnVariableIdentifier))
            {
                var message = string.Format(CultureInfo.CurrentCulture, 
                                            Resources.InvalidIdentifier, returnVariableIdentifier);
                throw new ArgumentException(message, "returnVariableIdentifier");
            }

            // The sections already exist because this() ran first; this only fills in the return
            // declaration that the default constructor created.
            Variables.ReturnType.Identifier = returnVariableIdentifier;
            Variables.ReturnType.DefaultValue = returnValue;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="file">The path to the file to be opened</param>
        /// <exception cref="ArgumentNullException"><paramref name="file"/> is a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="FileNotFoundException">The file could not be found.</exception>
        public RealTimeSequence(string file):this(file, true)
        {
        }

        /// <summary>
        /// Internal constructor
        /// </summary>
        /// <param name="file"></param>
        /// <param name="loadForExecution"></param>
        /// <exception cref="ArgumentNullException"><paramref name="file"/> is a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="FileNotFoundException">The file could not be found.</exception>
        internal RealTimeSequence(string file, bool loadForExecution) : this()
        {
            // this() has already built the empty sections, so each loading path below fills or
            // replaces sections rather than creating the tree.
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            var inputSeqFile = new FileInfo(file);
            
            // FileInfo.Exists is false for a missing file and also for a path that names a
            // directory; both cases throw here.
            if (!inputSeqFile.Exists)
            {
                throw new FileNotFoundException("File does not exist", file);
            }

            // Must be set before either loading path runs, because CreateSequenceFromFile passes
            // this field to the parser.
            loadedForExecution = loadForExecution;

            // The extension is compared after upper-casing, so "run.NivsSeq" takes the XML path;
            // every other extension, including none, goes to the text parser.
            if (inputSeqFile.Extension.ToUpperInvariant() == ".NIVSSEQ")
            {
                ReadSequenceFile(file);
            }
            else
            {
                CreateSequenceFromFile(file);
            }     
        }

        #endregion

        #region Public API
        /// <summary>
        /// Gets the name of the sequence from the original file name of the sequence.
        /// </summary>
        [XmlIgnore]
        [DefaultValue("")]
        [PropertyUIDisplayAttribute("Sequence Name")]
        public string SequenceName
        {
            get
            {
                // The name comes from the file name kept by the base node, so a sequence built in
                // memory has whatever FileName the base gives before a path is set.
                return FileName;
            }
        }

        /// <summary>
        /// Gets or sets the references section for this sequence.
        /// </summary>
        [XmlElement]
        public References References
        {
            get
            {
                // Backed by child slot ReferenceIndex; the setter hands the new section to
                // SetChild at that slot instead of storing it in a field.
                return (References)GetChild(ReferenceIndex);
            }
            set
            {
                SetChild(ReferenceIndex, value);
            }
        }

        /// <summary>
        /// Gets or sets the variable section for this sequence.
        /// </summary>
        [XmlElement]
        public Variables Variables
        {
            get
            {
                // Same child-slot pattern as References, at VariablesIndex.
                return (Variables)GetChild(VariablesIndex);
            }
            set
            {
                SetChild(VariablesIndex, value);
            }
        }

        /// <summary>
        /// Gets or sets the code section for this sequence.
        /// </summary>
        [XmlElement]
        public Code Code
        {
            get
            {
                // Same child-slot pattern as References, at CodeIndex.
                return (Code)GetChild(CodeIndex);
            }
            set
            {
                SetChild(CodeIndex, value);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying the mutation XSL directory.
        /// </summary>
        internal static string MutationDirectoryPath
        {
            // Static, so one setting applies to every sequence in the process.
            set { mutationXSLDirectory = value; }
            get { return mutationXSLDirectory; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether some aspect of this sequence
        /// has been internally modified.
        /// </summary>
        [XmlIgnore]
        internal bool IsInternallyModified
        {
            // The setter ORs the value in: assigning true sets the flag, and assigning false
            // afterwards leaves it true, so nothing in this class can clear it once set.
            set { isInternallyModified |= value; }
            get { return isInternallyModified; }
        }

        /// <summary>
        /// Gets a value that indicates whether this real-time sequence is loaded for execution.
        /// </summary>
        [XmlIgnore]
        internal bool LoadedForExecution
        {
            // Read-only here; it is fixed by the constructor that loaded the file or copied from
            // another sequence.
            get { return loadedForExecution; }
        }
        #endregion

        # region Public API - Functions
        /// <summary>
        /// Determines whether this real-time sequence is the same as another real-time sequence.
        /// </summary>
        /// <param name="other">The real-time sequence with which to compare this real-time sequence.</param>
        /// <returns><see langword="true"/> if the sequences are the same; otherwise, <see langword="false"/>.</returns>
        public bool Equals(RealTimeSequence other)
        {
            // Only the three sections are compared; two sequences with different Version,
            // FileFormatVersion, Description or file path still count as equal.
            if (other == null)
            {
                return false;
            }

            // Code is compared first; the && chain stops at the first section that differs.
            return Code.Equals(other.Code) &&
                   References.Equals(other.References) &&
                   Variables.Equals(other.Variables);
        }

        /// <summary>
        /// Gets the hash code of this real-time sequence.
        /// </summary>
        /// <returns>The hash code of this real-time sequence.</returns>
        public override int GetHashCode()
        {
            // Hashes an anonymous object built from the same three sections Equals compares, so
            // sequences that are equal also hash alike.
            return new { Code,
                         References,
                         Variables }.GetHashCode();

        }

        /// <summary>
        /// Determines whether this real-time sequence is the same as an object.
        /// </summary>
        /// <param name="obj">The object with which to compare this real-time sequence.</param>
        /// <returns><see langword="true"/> if the real-time sequence and the object are the same; otherwise, <see langword="false"/>.</returns>
        public override bool Equals(object obj)
        {
            // A null or a non-sequence object both fail the as-cast and return false before the
            // typed Equals is reached.
            var rtSeq = obj as RealTimeSequence;

            if (rtSeq == null)
            {
                return false;
            }

            return Equals(rtSeq);
        }

        /// <summary>
        /// Saves the sequence to the specified file.
        /// If saved to a different path than the original path,
        /// the original path remains the same.
        /// </summary>
        /// <param name="file">The path to save the sequence to.</param>        
        /// <exception cref="InvalidOperationException"> The sequence is internally modified.</exception>
        public void SaveSequence(string file)
        {
            // A sequence flagged as internally modified never reaches the serializer; the else
            // branch throws instead.
            if (!IsInternallyModified)
            {
                FileInfo compiledFileInfo = new FileInfo(file);
                
                // Need to use full path when checking against original file path (will never happen when we are using this public method, but it could happen lower down in serializer.
                string fullFilePath = Path.GetFullPath(file);
                // Plain string comparison, so paths that differ only in letter case count as
                // different and the stored path is replaced.
                if (FilePath != fullFilePath)
                {
                    // Update file path if the serialized file is not the same as the original path
                    SetFilePath(fullFilePath);
                }
                // We increment the version number by one every time a file is saved, since we know it was changed.
                Version = new XMLVersionInfo(Version.Major, Version.Minor, Version.Fix, Version.Build + 1);
                // OnSerializing runs before the write, and the finally block makes OnSerialized
                // run even when SerializeTo throws.
                OnSerializing();
                try
                {
                    serializer.SerializeTo(file, this);
                }
                finally
                {
                    OnSerialized();
                }
            }
            else
            {
                // Thrown with nothing written and with the version left as it was.
                throw new InvalidOperationException("The real-time sequence cannot be saved, since it was internally modified.");
            }
        }

        /// <summary>
        /// Returns the FULL paths of all the different sequences called within this rts.
        /// <para>The parent rts need to already be placed within the VeriStand project</para>
        /// </summary>
        /// <returns> List of possible full file paths to subsequences</returns>
        public string[] FindAllCalledSubsequencePaths()
        {
            // Passes no compiler, so an alias that maps to several files is resolved silently to
            // its first mapping without reporting an event.
            return FindAllCalledSubsequencePaths(null);
        }
        #endregion

        #region Internal Functions

        internal override bool CheckRemoveProtection(int index)
        {
            return true;
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            //cannot insert a child at top level node
            return false; 
        }
        /// <summary>
        /// Finds all of the subsequence calls made in this particular sequence, if any at all.
        /// </summary>
        /// <returns>Array of subsequence calls</returns>
        internal Expression[] FindAllSubsequenceCalls()
        {
            // Breadth-first walk from the Code section using a queue; every node's children are
            // enqueued, including those of Expressions, so calls nested inside other expressions
            // or blocks are found too.
            List<Expression> subSequenceCalls = new List<Expression>();
            Queue<BaseNode> nodesToVisitThroughout = new Queue<BaseNode>();
            nodesToVisitThroughout.Enqueue(Code);
            while (nodesToVisitThroughout.Count > 0)
            {
                BaseNode currentNode = nodesToVisitThroughout.Dequeue();
                // Exact type match: an instance of a class derived from Expression is not tested,
                // though its children are still visited.
                if (currentNode.GetType() == typeof(Expression))
                {
                    Expression e = (Expression)currentNode;
                    if (e.Operation == Operator.SubsequenceCall)
                    {
                        // Every call is kept, so a subsequence called three times appears three
                        // times, in breadth-first order.
                        subSequenceCalls.Add(e);
                    }
                }
                foreach (BaseNode childNode in currentNode.Children)
                {
                    nodesToVisitThroughout.Enqueue(childNode);
                }
            }
            return subSequenceCalls.ToArray();
        }

        /// <summary>
        /// Finds all of the names of the different subsequences called within this sequence.
        /// </summary>
        /// <returns> List of the subsequence names, duplicates are removed</returns>
        internal string[] FindAllCalledSubsequenceNames()
        {
            // Same traversal as FindAllSubsequenceCalls, but the identifiers go into a HashSet, so
            // each name appears once and the returned order follows the set, not the tree.
            HashSet<string> subSequenceNames = new HashSet<string>();
            Queue<BaseNode> nodesToVisitThroughout = new Queue<BaseNode>();
            nodesToVisitThroughout.Enqueue(Code);
            while (nodesToVisitThroughout.Count > 0)
            {
                BaseNode currentNode = nodesToVisitThroughout.Dequeue();
                if (currentNode.GetType() == typeof(Expression))
                {
                    Expression e = (Expression)currentNode;
                    if (e.Operation == Operator.SubsequenceCall)
                    {
                        subSequenceNames.Add(e.Identifier);
                    }
                }
                foreach (BaseNode childNode in currentNode.Children)
                {
                    nodesToVisitThroughout.Enqueue(childNode);
                }
            }

            return subSequenceNames.ToArray();
        }
        
        /// <summary>
        /// Returns the FULL paths of all the different sequences called within this rts.
        /// <para>The parent rts need to already be placed within the VeriStand project</para>
        /// </summary>
        /// <param name="compiler">The compiler to report events to, in the event an alias points to multiple different rts's</param>
        /// <returns> List of possible full file paths to subsequences</returns>
        internal string[] FindAllCalledSubsequencePaths(Compiler compiler)
        {
            HashSet<string> subSequencePaths = new HashSet<string>();
            // Maps each alias to its candidate file paths; the compiler is passed through, and may
            // be null when the public overload is used.
            Dictionary<string, List<string>> aliasMappings = References.GetAliasMappings(compiler);


            Expression[] subSequenceCalls = FindAllSubsequenceCalls();

            foreach (Expression callToSub in subSequenceCalls)
            {
                // The identifier is looked up in the alias map whether the call was written with a
                // name or an alias.
                string subSequenceAlias = callToSub.Identifier; //there is the option to call a subsequence by name or alias
                               
                // Identifiers with no entry in the map are skipped without any event, so they add
                // nothing to the result.
                if (aliasMappings.ContainsKey(subSequenceAlias))
                {
                    // An ambiguity event needs both more than one candidate and a compiler to
                    // report to.
                    if (aliasMappings[subSequenceAlias].Count > 1 && compiler != null)
                    {
                        // If we have multiple possibilities for one alias, report a compiler event that there are multiple files.
                        StringBuilder stringBuilder = new StringBuilder();
                        // Joins the candidates with ", ", for example ["a.nivsseq", "b.nivsseq"]
                        // gives "a.nivsseq, b.nivsseq".
                        for (int x = 0;x < aliasMappings[subSequenceAlias].Count; x++)
                        {
                            if (x == 0)
                            {
                                stringBuilder.Append(aliasMappings[subSequenceAlias][x]);
                            }
                            else
                            {
                                stringBuilder.Append(", ");
                                stringBuilder.Append(aliasMappings[subSequenceAlias][x]);
                            }
                        }
                        // The event is reported once per call, so an ambiguous alias called twice
                        // is reported twice.
                        compiler.ReportEvent(CompilationEvent.AmbiguousAlias(this, subSequenceAlias, stringBuilder.ToString()));
                    }
                    // The first mapping for this alias will be the most recent sequence file.
                    subSequencePaths.Add(aliasMappings[subSequenceAlias][0]);
                }
            }
            
            // The HashSet drops duplicates, so two calls whose aliases resolve to the same first
            // path give one entry.
            return subSequencePaths.ToArray();            
        }

        internal override void AllocateData(Compiler compiler)
        {
            // Variables are allocated before Code, the same order that Compile uses below.
            Variables.AllocateData(compiler);
            Code.AllocateData(compiler);
        }

        internal override void Compile(Compiler compiler)
        {
            Variables.Compile(compiler);
            Code.Compile(compiler);
        }
        #endregion

        #region Static Helper Methods
        /// <summary>
        /// Turns a channel identifier into one of the generated names for that channel;
        /// ConvertToValidUniqueIdentifier tests each such name for a clash.
        /// </summary>
        private delegate string ParameterTransform(string parameterName);

        private static string GetValueArrayTag(string channelName)
        {
            // The generated-name helpers below only concatenate tags and names and do no checking;
            // for a channel identifier X, GetFaultValueStateTag gives faultTag + X + stateArrayTag
            // and GetCheckResultValueTag gives checkTag + X + resultTag.
            return channelName + valueArrayTag;
        }

        private static string GetStimulusChannelTag(string channelName)
        {
            // Stimulus parameters use the channel identifier unchanged as their name.
            return channelName;
        }

        private static string GetFaultChannelTag(string channelName)
        {
            return faultTag + channelName;
        }

        private static string GetFaultValueStateTag(string channelName)
        {
            return GetFaultChannelTag(channelName) + stateArrayTag;
        }

        private static string GetCheckValueTag(string channelName)
        {
            return checkTag + channelName;
        }

        private static string GetTaskTag(string taskName)
        {
            return taskName + taskTag;
        }

        /// <summary>
        /// The loop helpers take a loop tag rather than a channel name: stimulusFaultLoopTag for
        /// playback, or checkTag + X for the check loop of channel X.
        /// </summary>
        private static string GetLastIndexLocalVariableTag(string loopTag)
        {
            return loopTag + lastIndexTag;
        }

        private static string GetCurrentIndexLocalVariableTag(string loopTag)
        {
            return loopTag + currentIndexTag;
        }

        private static string GetTimeStampArrayTag(string loopTag)
        {
            return loopTag + timestampArrayTag;
        }

        private static string GetLoopCompleteLocalVariableTag(string loopTag)
        {
            return loopTag + completeTag;
        }

        private static string GetCurrentSequenceTimeLocalVariableTag(string loopTag)
        {
            return loopTag + currentSequenceTimeTag;
        }

        private static string GetFaultValueArrayTag(string channelName)
        {
            return GetFaultChannelTag(channelName) + valueArrayTag;
        }

        private static string GetCheckResultValueTag(string channelName)
        {
            return GetCheckValueTag(channelName) + resultTag;
        }

        private static string GetCheckChannelValueTag(string channelName)
        {
            return GetCheckValueTag(channelName);
        }

        private static string GetExpectedValueArrayTag(string channelName)
        {
            return GetCheckValueTag(channelName) + expectedValueArrayTag;
        }

        private static string GetMaximumValueTag(string channelName)
        {
            return channelName + maximumValueTag;
        }

        private static string GetMinimumValueTag(string channelName)
        {
            return channelName + minimumValueTag;
        }

        private static string GetWithinToleranceTag(string channelName)
        {
            return GetCheckValueTag(channelName) + withinToleranceTag;
        }

        private static string GetPositiveToleranceTag(string channelName)
        {
            return channelName + positiveToleranceTag;
        }

        private static string GetNegativeToleranceTag(string channelName)
        {
            return channelName + negativeToleranceTag;
        }

        private static string GetTimeStampOccurredTag (string channelName)
        {
            return channelName + firstTimeStampOccurredTag;
        }
        
        /// <summary>
        /// The comparison tokens are wrapped in parentheses so they can be nested inside &amp;&amp;
        /// and || text built by the other helpers without depending on operator precedence.
        /// </summary>
        private static string CreateLessThanComparisonToken(string variable1, string variable2)
        {
            return "(" + variable1 + " < " + variable2 + ")";
        }

        private static string CreateGreaterThanComparisonToken(string variable1, string variable2)
        {
            return "(" + variable1 + " > " + variable2 + ")";
        }

        private static string CreateLessThanOrEqualToComparisonToken(string variable1, string variable2)
        {
            return "(" + variable1 + " <= " + variable2 + ")";
        }

        private static string CreateGreaterThanOrEqualToComparisonToken(string variable1, string variable2)
        {
            return "(" + variable1 + " >= " + variable2 + ")";
        }

        private static string CreateArrayIndexToken(string arrayName, string arrayIndex)
        {
            return arrayName + "[" + arrayIndex + "]";
        }

        private static string CreateEqualityTestToken(string variable1, string variable2)
        {
            return "(" + variable1 + " == " + variable2 + ")";
        }

        private static string CreateBooleanOrToken(string variable1, string variable2)
        {
            return "(" + variable1 + " || " + variable2 + ")";
        }

        /// <summary>
        /// These helpers return Expression objects built from the composed text, while the token
        /// helpers above return plain strings that are meant to be nested inside them.
        /// </summary>
        private static Expression CreateNegateVariableExpression(string variable)
        {
            return new Expression("!" + variable);
        }

        private static Expression CreateAssignmentExpression(string variable, string assignment)
        {
            return new Expression(variable + " = " + assignment);
        }

        private static Expression CreateBooleanAndExpression(string variable1, string variable2)
        {
            return new Expression(variable1 + " && " + variable2);
        }

        private static Expression CreateIncrementVariableExpression(string variable)
        {
            return new Expression(variable + "++");
        }
       
        /// <summary>
        /// Converts the name to a valid identifier, then appends "_" until no transformed form of
        /// the candidate equals a name already in use, and finally records every transformed form.
        /// For example, with the stimulus transform, two channels named Speed become Speed and
        /// Speed_, and a third becomes Speed__.
        /// </summary>
        private static string ConvertToValidUniqueIdentifier(string stringToConvert, ParameterTransform[] parameterTransforms, List<string> parameterNamesInUse)
        {
            var bldr = new StringBuilder(Utilities.ConvertToValidIdentifier(stringToConvert));
            bool uniqueName = false;
            while (!uniqueName)
            {
                bool isUsedName = false;
                // The scan stops at the first clash; the list is shared by all channel kinds in
                // CreateSequenceFromFile, so a fault or check name can also push a later candidate
                // to a new suffix.
                for (int loop = 0; loop < parameterNamesInUse.Count && !isUsedName; ++loop)
                {
                    foreach (var Transform in parameterTransforms)
                    {
                        if (parameterNamesInUse[loop] == Transform(bldr.ToString()))
                        {
                            isUsedName = true;
                        }
                    }
                }
                if (isUsedName)
                {
                    bldr.Append("_");
                }
                else
                {
                    uniqueName = true;
                }
            }
            // All transformed forms are registered, so for a check channel both its value name and
            // its result name are reserved against later channels.
            foreach (var transform in parameterTransforms)
            {
                parameterNamesInUse.Add(transform(bldr.ToString()));
            }
            return bldr.ToString();
        }

        /// <summary>
        /// Builds the loop that checks one channel. On each pass it measures elapsed time, moves
        /// the sample index forward to the latest timestamp reached, computes a pass or fail result
        /// for that sample, ANDs it into pass, and ends once the last sample index is reached. It
        /// reads the locals that AddLoopingLocalVariables and CreateSequenceFromFile declare under
        /// the same names.
        /// </summary>
        private static WhileLoop CreateChannelPassFailLoop(CheckChannelValuesInfo checkChannelInfo)
        {
            string checkTag = GetCheckValueTag(checkChannelInfo.ChannelNameValidIdentifier);
            WhileLoop wl = new WhileLoop(CreateNegateVariableExpression(GetLoopCompleteLocalVariableTag(checkTag)),true);
            // Elapsed time is the current sequence time minus the value stored in Setup, so every
            // loop shares the same time origin.
            wl.AddStatement(CreateAssignmentExpression(GetCurrentSequenceTimeLocalVariableTag(checkTag), seqtimeusFunctionCallTag + " - " + initialSequenceTimeTag));
            // Inner loop to catch up the index. With timestamps [0, 100, 250], last index 2, index
            // -1 and elapsed 120, it moves to 0 because 120 >= ts[0], then to 1 because 120 >=
            // ts[1], then stops because 120 < ts[2]. The min() keeps the look-ahead subscript
            // within the array.
            WhileLoop timeCheckWhileLoop = new WhileLoop(CreateBooleanAndExpression(CreateLessThanComparisonToken(GetCurrentIndexLocalVariableTag(checkTag), GetLastIndexLocalVariableTag(checkTag)), 
                CreateGreaterThanOrEqualToComparisonToken(GetCurrentSequenceTimeLocalVariableTag(checkTag), 
                // current index + 1 bounded by last value
                CreateArrayIndexToken(GetTimeStampArrayTag(checkTag), "min(" + GetCurrentIndexLocalVariableTag(checkTag) + " + 1, " + GetLastIndexLocalVariableTag(checkTag) + ")"))),false);
            timeCheckWhileLoop.AddStatement(CreateIncrementVariableExpression(GetCurrentIndexLocalVariableTag(checkTag)));
            wl.AddStatement(timeCheckWhileLoop);

            // Tolerance window for the current sample: maximum = expected + positive tolerance and
            // minimum = expected - negative tolerance. With expected 5, +0.5 and -0.2 the window
            // is [4.8, 5.5], so a reading of 5.3 passes and 4.7 fails.
            Block ifBlock = new Block();
            Expression maximumValueOfChannelExpression = CreateAssignmentExpression(
                GetMaximumValueTag(checkChannelInfo.ChannelNameValidIdentifier),
                CreateArrayIndexToken(GetExpectedValueArrayTag(checkChannelInfo.ChannelNameValidIdentifier), GetCurrentIndexLocalVariableTag(checkTag)) + " + "
                + GetPositiveToleranceTag(checkChannelInfo.ChannelNameValidIdentifier));
            ifBlock.AddStatement(maximumValueOfChannelExpression);
            Expression minimumValueOfChannelExpression = CreateAssignmentExpression(
                GetMinimumValueTag(checkChannelInfo.ChannelNameValidIdentifier),
                CreateArrayIndexToken(GetExpectedValueArrayTag(checkChannelInfo.ChannelNameValidIdentifier), GetCurrentIndexLocalVariableTag(checkTag)) + " - "
                + GetNegativeToleranceTag(checkChannelInfo.ChannelNameValidIdentifier));
            ifBlock.AddStatement(minimumValueOfChannelExpression);
            Expression channelWithinTolerance = CreateAssignmentExpression(
                GetCheckResultValueTag(checkChannelInfo.ChannelNameValidIdentifier),
                CreateBooleanAndExpression(
                    CreateLessThanOrEqualToComparisonToken(GetCheckChannelValueTag(checkChannelInfo.ChannelNameValidIdentifier),
                    GetMaximumValueTag(checkChannelInfo.ChannelNameValidIdentifier)),
                    CreateGreaterThanOrEqualToComparisonToken(GetCheckChannelValueTag(checkChannelInfo.ChannelNameValidIdentifier),
                    GetMinimumValueTag(checkChannelInfo.ChannelNameValidIdentifier))).ToString());
            ifBlock.AddStatement(channelWithinTolerance);

            // While the index is still -1, before the first timestamp is reached, the result is
            // forced to true, so the time before the first sample cannot fail the sequence.
            Block elseBlock = new Block();
            elseBlock.AddStatement(CreateAssignmentExpression(
                GetCheckResultValueTag(checkChannelInfo.ChannelNameValidIdentifier), "true"));
            IfElse ie = new IfElse(new Expression(CreateGreaterThanOrEqualToComparisonToken(
                GetCurrentIndexLocalVariableTag(checkTag), "0")), ifBlock, elseBlock);
            wl.AddStatement(ie);

            // pass is only ever ANDed with results, so a single failing sample keeps the sequence
            // result false for the rest of the run.
            Expression passFailVariableCheck = CreateAssignmentExpression(pass, CreateBooleanAndExpression(pass, GetCheckResultValueTag(checkChannelInfo.ChannelNameValidIdentifier)).ToString());
            wl.AddStatement(passFailVariableCheck);

            // This next statement is used to break out of the "negation" while loop.
            Expression loopCompleteEvaluatedToTrue = CreateAssignmentExpression(GetLoopCompleteLocalVariableTag(checkTag), CreateEqualityTestToken(GetCurrentIndexLocalVariableTag(checkTag), GetLastIndexLocalVariableTag(checkTag)));
            wl.AddStatement(loopCompleteEvaluatedToTrue);

            return wl;
        }

        /// <summary>
        /// Builds the one loop that plays back all stimulus and fault channels against the shared
        /// sorted timestamp array, using the same timing and index logic as the check loop under
        /// stimulusFaultLoopTag.
        /// </summary>
        private static WhileLoop CreateStimulusFaultPlaybackLoop(List<StimulusChannelInfo> stimulusChannels, List<FaultChannelInfo> faultChannels)
        {
            WhileLoop wl = new WhileLoop(CreateNegateVariableExpression(GetLoopCompleteLocalVariableTag(stimulusFaultLoopTag)),true);
            wl.AddStatement(CreateAssignmentExpression(GetCurrentSequenceTimeLocalVariableTag(stimulusFaultLoopTag), seqtimeusFunctionCallTag + " - " + initialSequenceTimeTag));
            WhileLoop timeCheckWhileLoop = new WhileLoop(CreateBooleanAndExpression(CreateLessThanComparisonToken(GetCurrentIndexLocalVariableTag(stimulusFaultLoopTag), GetLastIndexLocalVariableTag(stimulusFaultLoopTag)),
                CreateGreaterThanOrEqualToComparisonToken(GetCurrentSequenceTimeLocalVariableTag(stimulusFaultLoopTag), 
                // current index + 1 bounded by last value
                CreateArrayIndexToken(GetTimeStampArrayTag(stimulusFaultLoopTag), "min(" + GetCurrentIndexLocalVariableTag(stimulusFaultLoopTag) + " + 1, " + GetLastIndexLocalVariableTag(stimulusFaultLoopTag) + ")"))),false);
            timeCheckWhileLoop.AddStatement(CreateIncrementVariableExpression(GetCurrentIndexLocalVariableTag(stimulusFaultLoopTag)));
            wl.AddStatement(timeCheckWhileLoop);

            Block ifBlock = new Block();
            IfElse ifElseBlock;
            // Once the index is 0 or more, each stimulus parameter is assigned the value at the
            // current index of its own value array, so every stimulus array is indexed by the
            // shared timestamp index.
            for (int loop = 0; loop < stimulusChannels.Count; ++loop)
            {
                ifBlock.AddStatement(CreateAssignmentExpression(
                    // Assigns each stimulus value to the corresponding variable name
                    stimulusChannels[loop].ChannelNameValidIdentifier,                    
                    CreateArrayIndexToken(GetValueArrayTag(stimulusChannels[loop].ChannelNameValidIdentifier), GetCurrentIndexLocalVariableTag(stimulusFaultLoopTag))));
            }
            for (int loop = 0; loop < faultChannels.Count; ++loop)
            {
                Block faultIfBlock = new Block();
                // A true state at the current index calls fault() with that index's fault value; a
                // false state calls clearfault() on the same channel parameter.
                faultIfBlock.AddStatement(new Expression("fault(" + GetFaultChannelTag(faultChannels[loop].ChannelNameValidIdentifier) + ", " + 
                    CreateArrayIndexToken(GetFaultValueArrayTag(faultChannels[loop].ChannelNameValidIdentifier), GetCurrentIndexLocalVariableTag(stimulusFaultLoopTag)) + ")"));
                Block faultElseBlock = new Block();
                faultElseBlock.AddStatement(new Expression("clearfault(" + GetFaultChannelTag(faultChannels[loop].ChannelNameValidIdentifier) + ")"));
                IfElse innerFaultIfElseBlock = new IfElse(new Expression(CreateArrayIndexToken(GetFaultValueStateTag(faultChannels[loop].ChannelNameValidIdentifier), GetCurrentIndexLocalVariableTag(stimulusFaultLoopTag))), faultIfBlock, faultElseBlock);
                ifBlock.AddStatement(innerFaultIfElseBlock);
            }

            // The else block is empty: before the first timestamp nothing is written to any
            // channel.
            ifElseBlock = new IfElse(new Expression(CreateGreaterThanOrEqualToComparisonToken(GetCurrentIndexLocalVariableTag(stimulusFaultLoopTag), "0")), ifBlock, new Block());
            wl.AddStatement(ifElseBlock);

            wl.AddStatement(CreateAssignmentExpression(GetLoopCompleteLocalVariableTag(stimulusFaultLoopTag), CreateEqualityTestToken(GetCurrentIndexLocalVariableTag(stimulusFaultLoopTag), GetLastIndexLocalVariableTag(stimulusFaultLoopTag))));

            return wl;
        }

        private static void SetDefaultAssignment(ParameterDeclaration parameter, string channelName)
        {
            // A name containing '/' is taken as a full system definition path; any other name is
            // mapped under "Aliases/", so "Speed" becomes "Aliases/Speed" while "A/B" is kept
            // unchanged.
            if (channelName.Contains('/'))
            {
                parameter.DefaultAssignment = new SystemDefinitionChannelResource(channelName);
            }
            else
            {
                parameter.DefaultAssignment = new SystemDefinitionChannelResource("Aliases/" + channelName);
            }
        }

        #endregion

        #region Private Functions
        private void AddBaseLocalVariables()
        {
            // The start time is declared as 0, and the Setup statement overwrites it with the
            // current sequence time; every loop measures elapsed time from it.
            Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(initialSequenceTimeTag, new I64Value(0)));
            Code.Setup.AddStatement(CreateAssignmentExpression(initialSequenceTimeTag, seqtimeusFunctionCallTag));
        }

        /// <summary>
        /// Declares the five locals a timed loop reads, all named from loopTag, and adds a Setup
        /// statement. The index starts at -1 so nothing counts as played before the first
        /// timestamp, and the last index is set in Setup to arraysize - 1, for example 2 for three
        /// timestamps.
        /// </summary>
        private void AddLoopingLocalVariables(string loopTag, long[] timestampValues)
        {
            Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetTimeStampArrayTag(loopTag), new I64ValueArray(timestampValues)));
            Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetLoopCompleteLocalVariableTag(loopTag), new BooleanValue(false)));
            Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetCurrentSequenceTimeLocalVariableTag(loopTag), new I64Value(0)));
            Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetLastIndexLocalVariableTag(loopTag), new I64Value(0)));
            Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetCurrentIndexLocalVariableTag(loopTag), new I32Value(-1)));
            Code.Setup.AddStatement(CreateAssignmentExpression(
                GetLastIndexLocalVariableTag(loopTag), "arraysize(" + GetTimeStampArrayTag(loopTag) + ") - 1"));
        }

        /// <summary>
        /// Loads a .nivsseq file through the shared serializer, then copies the result's sections
        /// and header fields into this instance; a failed load or a version other than
        /// currentVersion throws.
        /// </summary>
        private void ReadSequenceFile(string file)
        {
            SetFilePath(Path.GetFullPath(file)); //FilePath must be root dir for mutation to work
            
            RealTimeSequence seq;
            bool mutationSucceeded;
            string message;

            // On failure the serializer supplies the message that is rethrown below as an
            // InvalidOperationException.
            if (serializer.DeserializeFrom(FilePath, SchemaPath, fileFormatVersionTag, mutationVersions, mutationFiles, out mutationSucceeded, false, out seq, out message))
            {
                // Only an exact match with currentVersion is accepted; the exception raised for
                // any other version describes the file as newer.
                if (seq.FileFormatVersion == currentVersion)
                {
                    Description = seq.Description;
                    ResXKey = seq.ResXKey;
                    Version = seq.Version;
                    FileFormatVersion = seq.FileFormatVersion;
                    // Each section is rebuilt through its copy constructor before it is assigned,
                    // so this instance holds new nodes rather than the ones inside the temporary
                    // sequence.
                    References = new References(seq.References);
                    Variables = new Variables(seq.Variables);
                    Code = new Code(seq.Code);
                    // Runs only after all three sections have been replaced, so it sees the loaded
                    // content.
                    OnDeserialized();
                }
                else
                {
                    throw new VeriStandException(ErrorCode.RTSeqVersionInvalid, string.Format(
                                                       "File version is later than current NI VeriStand "
                                                     + "version.\nAn error occurred loading {0}. "
                                                     + "File version <{1}> is newer than "
                                                     + "NI VeriStand version <{2}>.", 
                                                     "the real-time sequence", seq.FileFormatVersion, currentVersion));
                }
            }
            else
            {
                throw new InvalidOperationException(message);
            }
        }

        /// <summary>
        /// Builds a whole sequence from a parsed channel file: a Boolean return value, parameters
        /// and value arrays for each channel, then the playback and check loops placed in
        /// Code.Main.
        /// </summary>
        private void CreateSequenceFromFile(string path)
        {
            SetFilePath(Path.GetFullPath(path)); //FilePath must be root dir for mutation to work

            List<StimulusChannelInfo> stimulusChannels = new List<StimulusChannelInfo>();
            List<FaultChannelInfo> faultChannels = new List<FaultChannelInfo>();
            List<CheckChannelValuesInfo> checkChannels = new List<CheckChannelValuesInfo>();
            long[] timestampSortedWithDelay;
            // The parser fills the three lists and returns the sorted timestamps used by the
            // stimulus and fault loop; check channels carry their own timestamps.
            SequenceFileParser.ParseSequenceFile(path, stimulusChannels, faultChannels, checkChannels,
                out timestampSortedWithDelay, loadedForExecution);

            // The return variable is named pass and starts true; the check loops can only turn it
            // false.
            Variables.ReturnType = new ReturnDeclaration(pass, new BooleanValue(true));
            // Added first, so the Setup statement that records the start time comes before each
            // Setup statement that sets a last index.
            AddBaseLocalVariables();

            List<string> parameterNamesInUse = new List<string>();
            // Adding stimulus channels
            ParameterTransform[] parameterTransforms = new[] { new ParameterTransform(GetStimulusChannelTag) };
            // Each stimulus channel becomes a by-reference double parameter named by its
            // identifier, plus a local array of its values.
            for(int loop = 0; loop < stimulusChannels.Count; ++loop)
            {
                stimulusChannels[loop].ChannelNameValidIdentifier = ConvertToValidUniqueIdentifier(stimulusChannels[loop].ChannelName, parameterTransforms, parameterNamesInUse);
                ParameterDeclaration pd = new ParameterDeclaration(stimulusChannels[loop].ChannelNameValidIdentifier, new DoubleValue(), EvaluationMethod.ByReference);
                SetDefaultAssignment(pd, stimulusChannels[loop].ChannelName);
                Variables.Parameters.AddParameter(pd);
                Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetValueArrayTag(stimulusChannels[loop].ChannelNameValidIdentifier),
                    new DoubleValueArray(stimulusChannels[loop].StimulusValues)));
            }

            // Adding fault channels
            parameterTransforms = new[] { new ParameterTransform(GetFaultChannelTag) };
            // A fault channel's parameter is named faultTag + identifier, with local arrays
            // holding its states and its values.
            for(int loop = 0; loop < faultChannels.Count; ++loop)
            {
                faultChannels[loop].ChannelNameValidIdentifier = ConvertToValidUniqueIdentifier(faultChannels[loop].ChannelName, parameterTransforms, parameterNamesInUse);
                {
                    ParameterDeclaration pd = new ParameterDeclaration(GetFaultChannelTag(faultChannels[loop].ChannelNameValidIdentifier), new DoubleValue(), EvaluationMethod.ByReference);
                    SetDefaultAssignment(pd, faultChannels[loop].ChannelName);
                    Variables.Parameters.AddParameter(pd);
                }
                Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetFaultValueStateTag(faultChannels[loop].ChannelNameValidIdentifier),
                    new BooleanValueArray(faultChannels[loop].FaultStates)));
                Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetFaultValueArrayTag(faultChannels[loop].ChannelNameValidIdentifier),
                    new DoubleValueArray(faultChannels[loop].FaultValues)));
            }

            // Adding check channels
            parameterTransforms = new [] { new ParameterTransform(GetCheckChannelValueTag), new ParameterTransform(GetCheckResultValueTag)};
            // Both transforms are checked, so neither the value name nor the result name of a
            // check channel can clash with an existing name.
            for (int loop = 0; loop < checkChannels.Count; ++loop)
            {
                checkChannels[loop].ChannelNameValidIdentifier = ConvertToValidUniqueIdentifier(checkChannels[loop].ChannelName, parameterTransforms, parameterNamesInUse);
                // Each check channel gets its own loop variables, keyed by checkTag + identifier
                // and filled with its own timestamps.
                AddLoopingLocalVariables(GetCheckValueTag(checkChannels[loop].ChannelNameValidIdentifier),
                    checkChannels[loop].TimestampWithDelay);
                {
                    ParameterDeclaration pd = new ParameterDeclaration(GetCheckChannelValueTag(checkChannels[loop].ChannelNameValidIdentifier), new DoubleValue(), EvaluationMethod.ByReference);
                    SetDefaultAssignment(pd, checkChannels[loop].ChannelName);
                    Variables.Parameters.AddParameter(pd);
                }
                // The result parameter gets no default assignment, unlike the value parameter
                // above it.
                Variables.Parameters.AddParameter(new ParameterDeclaration(GetCheckResultValueTag(checkChannels[loop].ChannelNameValidIdentifier), new BooleanValue(), EvaluationMethod.ByReference));
                Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetExpectedValueArrayTag(checkChannels[loop].ChannelNameValidIdentifier),
                    new DoubleValueArray(checkChannels[loop].ExpectedValues)));
                Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetNegativeToleranceTag(checkChannels[loop].ChannelNameValidIdentifier),
                    new DoubleValue(checkChannels[loop].NegativeTolerance)));
                Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetPositiveToleranceTag(checkChannels[loop].ChannelNameValidIdentifier),
                    new DoubleValue(checkChannels[loop].PositiveTolerance)));
                // The maximum and minimum locals start at 0.0 and are overwritten by the check
                // loop before they are compared.
                Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetMaximumValueTag(checkChannels[loop].ChannelNameValidIdentifier), new DoubleValue(0.0)));
                Variables.LocalVariables.AddLocalVariable(new LocalDeclaration(GetMinimumValueTag(checkChannels[loop].ChannelNameValidIdentifier), new DoubleValue(0.0)));
            }

            // see what tasks we need in the multitask node
            int stimulusAndFaults = 0;
            // Stimulus and fault playback together need at most one task, however many such
            // channels there are.
            if (faultChannels.Count > 0 || stimulusChannels.Count > 0)
            {
                // stimulus and fault playback share a single task
                stimulusAndFaults = 1;
            }
            // For example, 2 stimulus channels, no faults and 3 check channels give 1 + 3 = 4
            // tasks.
            int numberOfTasks = checkChannels.Count + stimulusAndFaults;

            if (stimulusAndFaults > 0)
            {
                // The playback loop variables are declared only when there is at least one
                // stimulus or fault channel.
                AddLoopingLocalVariables(stimulusFaultLoopTag, timestampSortedWithDelay);
            }

            // If we don't have multiple tasks, do not use a multitask node!
            if (numberOfTasks == 1)
            {
                // With exactly one task, the single loop goes straight into Main: either the
                // playback loop, or the check loop of the only check channel.
                if (stimulusAndFaults > 0)
                {
                    WhileLoop playbackStimFaultLoop = CreateStimulusFaultPlaybackLoop(stimulusChannels, faultChannels);
                    Code.Main.AddStatement(playbackStimFaultLoop);
                }
                else
                {
                    WhileLoop playbackPassFailLoop = CreateChannelPassFailLoop(checkChannels[0]);
                    Code.Main.AddStatement(playbackPassFailLoop);
                }
            }
            else
            {
                // Any count other than one, including zero when the file has no channels, reaches
                // this branch; with zero, the Multitask is built from an empty array.
                Task[] taskList = new Task[numberOfTasks];
                
                int looper = 0;
                if (stimulusAndFaults > 0)
                {
                    WhileLoop playbackStimFaultLoop = CreateStimulusFaultPlaybackLoop(stimulusChannels, faultChannels);
                    // The playback task, when present, always takes slot 0 ahead of the check
                    // tasks.
                    taskList[looper] = new Task(GetTaskTag(stimulusFaultLoopTag));
                    taskList[looper].Body.AddStatement(playbackStimFaultLoop);
                    ++looper;
                }
                
                for (int loop = 0; loop < checkChannels.Count; ++loop)
                {
                    WhileLoop playbackPassFailLoop = CreateChannelPassFailLoop(checkChannels[loop]);

                    // Each check task is named from its channel's check tag, so names that were
                    // made unique earlier also give distinct task names.
                    taskList[looper] = new Task(GetTaskTag(GetCheckValueTag(checkChannels[loop].ChannelNameValidIdentifier)));
                    taskList[looper].Body.AddStatement(playbackPassFailLoop);
                    ++looper;
                }
                
                // The tasks are added to Main as one Multitask, in the order they were placed in
                // the array.
                Multitask multitask = new Multitask(taskList);
                Code.Main.AddStatement(multitask);
            }
        }
        #endregion
    }
}

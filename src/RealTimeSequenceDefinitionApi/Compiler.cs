namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Data;

    /// <summary>
    /// Stimulus profile compiler. Builds codespace and dataspace from a
    /// top-level stimulus profile object. Provides methods for writing
    /// the code and data sections to a stream.
    /// </summary>
    public class Compiler
    {
        #region Constants

        /// <summary>
        /// Sentinel name for the shared test variable; the dollar signs keep it apart from user
        /// variable names.
        /// </summary>
        internal const string TestVariableName = "$__TEST_VARIABLE_NAME__$";
        /// <summary>
        /// Flags are bit masks combined with OR; FlagReadOnly is 0x1000 and FlagEuChannel is
        /// 0x2000, so the two never overlap.
        /// </summary>
        internal const long FlagReference = 0x01;     // The variable is a reference
        internal const long FlagArray = 0x10;        // The variable is an array
        internal const long FlagInlineArray = 0x20;        // The variable is an array to be inlined as individual values
        internal const long FlagFaultable = 0x100;      // The variable is a channel that can fault
        internal const long FlagEuChannel = 0x2000;         // The variable is an end-user channel
        internal const long FlagReadOnly = 0x1000;         // The variable is read only
        #endregion

        #region Class Variables

        private readonly List<Instruction> codespace;
        private readonly List<RealTimeSequenceInfo> sequenceIndex;
        private readonly Stack<long> taskOffsetStack;

        /// <summary>
        /// The aggregated dataspace.
        /// </summary>
        private readonly GlobalDataSpace dataspace;

        private readonly TopologyAnalyzer topology;

        /// <summary>
        /// Current RTSeq index we are building, for building instructions.
        /// </summary>
        private long currentSequence;

        /// <summary>
        /// The events that happened during compilation.
        /// </summary>
        private readonly List<CompilationEvent> compilationEvents;

        private Dictionary<string, RealTimeSequence> preloadedSequences;

        private bool containsFaulting;

        private bool buildDebugInfo;

        private InstructionMap currentCodeMapNode;

        private ExecutionMap executionMap;

        private IGetChannelInfo channelInterface;

        private bool compileForExecution;

        private List<string> messages;
        #endregion

        public Compiler(string topLevelSequencePath, bool debug) :
            this(topLevelSequencePath, debug, new Dictionary<string, RealTimeSequence>())
        {
        }

        /// <summary>
        /// Public callers always compile for execution without a channel interface, so channel
        /// queries fall back to the permissive defaults below.
        /// </summary>
        public Compiler(string topLevelSequencePath, bool debug, Dictionary<string, RealTimeSequence> preloadedSequences) :
            this(topLevelSequencePath, debug, preloadedSequences, null, true)
        {
        }

        internal Compiler(string topLevelSequencePath, bool debug, Dictionary<string, RealTimeSequence> preloadedSequences, IGetChannelInfo channelInterface, bool compileForExecution) : this()
        {
            this.preloadedSequences = preloadedSequences;
            this.buildDebugInfo = debug;
            this.channelInterface = channelInterface;
            this.compileForExecution = compileForExecution;

            this.messages = new List<string>();

            // Use the topology analyzer and make some dataspaces
            this.topology = new TopologyAnalyzer(topLevelSequencePath, this, preloadedSequences);

            // Recursion is reported as an event, not thrown, so the remaining passes still run;
            // AbortIfError then throws once all events are collected.
            if (this.topology.Recursion)
            {
                foreach (var path in this.topology.RecursivePaths)
                {
                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < path.Length; i++)
                    {
                        if (i == 0)
                        {
                            builder.Append(path[i]);
                        }
                        else
                        {
                            // Builds a chain such as "A->B->A" from one recursive path.
                            builder.AppendFormat(CultureInfo.InvariantCulture, "->{0}", path[i]);
                        }
                    }

                    this.ReportEvent(CompilationEvent.Recursion(this.topology.Sequences[0].Sequence, builder.ToString()));
                }
            }

            this.sequenceIndex = new List<RealTimeSequenceInfo>(this.topology.Sequences);

            this.currentSequence = 0;
            // Every sequence's dataspace and variables must be allocated before any sequence
            // compiles, since code can reference variables across sequences.
            while (this.currentSequence < this.sequenceIndex.Count)
            {
                if (buildDebugInfo)
                {
                    this.sequenceIndex[(int)this.currentSequence].VariableMap = new Dictionary<string, long>();
                }
                // Dataspace id equals the sequence index, which Dataspaces and CurrentSequence
                // rely on.
                this.dataspace.AddDataSpace(this.currentSequence, this.sequenceIndex[(int)this.currentSequence].Sequence.Variables.ReturnType);
                this.sequenceIndex[(int)this.currentSequence].Sequence.AllocateData(this);
                this.currentSequence++;
            }

            this.currentSequence = 0;
            while (this.currentSequence < this.sequenceIndex.Count)
            {
                if (buildDebugInfo)
                {
                    // A root map node must exist before Compile, because AddInstruction and
                    // PushChild dereference currentCodeMapNode when debugging.
                    this.currentCodeMapNode = new InstructionMap(this.InstructionCount, 0); // need a current map node because of the CompileTask that happens in an node
                    this.sequenceIndex[(int)this.currentSequence].CodeMap = currentCodeMapNode; // for map of single sequence, will be initialized before PushChild is called
                }
                // Recorded before Compile so the sequence table written by GenerateBinary points
                // at this sequence's first instruction.
                this.sequenceIndex[(int)this.currentSequence].FirstInstruction = this.InstructionCount;
                this.sequenceIndex[(int)this.currentSequence].Sequence.Compile(this);
                this.currentSequence++;
            }
            this.AbortIfError();

            if (debug)
            {
                // Built last, after all sequences are compiled and no error aborted the build.
                this.executionMap = new ExecutionMap(this);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Compiler"/> class.
        /// This constructor is used when a compiler instance is not needed,
        /// such as for finding defaults.
        /// </summary>
        internal Compiler()
        {
            this.codespace = new List<Instruction>();
            this.sequenceIndex = new List<RealTimeSequenceInfo>();
            this.taskOffsetStack = new Stack<long>();

            this.dataspace = new GlobalDataSpace();
            this.topology = null;
            this.currentSequence = 0;
            this.compilationEvents = new List<CompilationEvent>();

            this.containsFaulting = false;

            this.currentCodeMapNode = null;
            this.executionMap = null;
        }

        #region Properties

        /// <summary>
        /// Gets a list of the compiled messages.
        /// </summary>
        internal string[] CompiledMessages
        {
            get { return this.messages.ToArray(); }
        }

        /// <summary>
        /// Gets the compiled instance.
        /// </summary>
        /// <returns>The instance of the compiled code and data.</returns>
        internal long[] CompiledInstance
        {
            get
            {
                using (var output = new MemoryStream())
                {
                    this.GenerateBinary(output);

                    var byteArray = output.ToArray();
                    // The binary is reinterpreted as 64-bit words, so any length not a multiple of
                    // 8 is rejected instead of truncated.
                    if (output.Length % 8 != 0)
                    {
                        throw new System.InvalidOperationException("Data size must be 8-byte-aligned.");
                    }

                    var int64Array = new long[output.Length / 8];

                    System.Buffer.BlockCopy(byteArray, 0, int64Array, 0, byteArray.Length);
                    return int64Array;
                }
            }
        }

        internal bool CompileForExecution
        {
            get { return this.compileForExecution; }
        }

        /// <summary>
        /// Writes the binary instance of the compiled code and data to a file.
        /// </summary>
        /// <param name="path">The path to the new file to create.</param>
        internal void BinaryInstance(string path)
        {
            using (var output = new FileStream(path, FileMode.Create))
            {
                this.GenerateBinary(output);
            }
        }

        /// <summary>
        /// Gets the compilation events that occured during the build.
        /// </summary>
        public CompilationEvent[] CompilationEvents
        {
            get { return this.compilationEvents.ToArray(); }
        }

        /// <summary>
        /// Gets a value indicating whether the compiled code contains faulting.
        /// </summary>
        public bool ContainsFaulting
        {
            get { return this.containsFaulting; }
        }

        /// <summary>
        /// Gets a value indicating whether we should build debug info.
        /// </summary>
        public bool IsDebuggable
        {
            get { return this.buildDebugInfo; }
        }

        /// <summary>
        /// Gets the codespace.
        /// </summary>
        internal Instruction[] Codespace
        {
            get { return this.codespace.ToArray(); }
        }
        
        /// <summary>
        /// Gets the sequence index.
        /// </summary>
        internal RealTimeSequenceInfo[] SequenceIndex
        {
            get { return this.sequenceIndex.ToArray(); }
        }

        /// <summary>
        /// Gets the dataspace.
        /// </summary>
        internal DataSpace[] Dataspaces
        {
            get
            {
                List<DataSpace> result = new List<DataSpace>();

                for (int i = 0; i < this.sequenceIndex.Count; i++)
                {
                    // Builds a fresh copy of the dictionary on every iteration; relies on ids 0 to
                    // Count-1 all being present.
                    result.Add(this.dataspace.DataSpaces[i]);
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Gets or sets the index of file being compiled.
        /// </summary>
        internal long CurrentSequence
        {
            get { return this.currentSequence; }
            set { this.currentSequence = value; }
        }

        /// <summary>
        /// Gets the current instruction count. Used for addressing.
        /// </summary>
        internal long InstructionCount
        {
            get { return this.codespace.Count; }
        }

        /// <summary>
        /// Gets the current task offset.
        /// </summary>
        internal long CurrentTaskOffset
        {
            // Zero is used as the task offset when no task is pushed, so code outside a task uses
            // the parent offset.
            get { return this.taskOffsetStack.Count > 0 ? this.taskOffsetStack.Peek() : 0; }
        }

        /// <summary>
        /// Gets the preloaded sequences
        /// </summary>
        internal Dictionary<string, RealTimeSequence> PreLoadedSequences
        {
            get { return this.preloadedSequences; }
        }

        /// <summary>
        /// Gets the task table.
        /// </summary>
        internal long[,] TaskTable
        {
            get { return this.topology.TaskTable; }
        }

        /// <summary>
        /// Gets the debug info.
        /// </summary>
        internal ExecutionMap ExecutionMap
        {
            get { return this.executionMap; }
        }

        internal bool IsCurrentSequenceTopLevel
        {
            // The top-level sequence is always index 0, as placed first by the topology analyzer.
            get { return (this.currentSequence == 0); }
        }
        #endregion

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return "Global DataSpace:\r\n" + this.dataspace;
        }

        /// <summary>
        /// Searches across all sequences for an instruction with the associated instruction ID.
        /// </summary>
        /// <param name="instructionId">Query instruction ID.</param>
        /// <param name="filePath">Filepath associated with the instruction.</param>
        /// <param name="nodePath">Full path for what sequnence step the instruction is related to.</param>
        internal void FindCode(long instructionId, out string filePath, out List<int> nodePath)
        {
            filePath = null;
            nodePath = null;

            if (!this.buildDebugInfo)
            {
                return;
            }
            
            foreach (var info in this.SequenceIndex)
            {
                // Requires CodeMap to be set for every sequence, which the debug branch of the
                // constructor does.
                nodePath = info.CodeMap.FindNodeByInstruction(instructionId);
                if (nodePath != null)
                {
                    filePath = info.Sequence.FilePath;

                    // found the node, kick us out of the method
                    return;
                }
            }
        }

        internal void FindSequenceByDataspaceId(long dataspaceId, out string filePath)
        {
            int i = 0;
            foreach (var seqInfo in this.SequenceIndex)
            {
                // Each sequence's instances follow the previous sequence's.
                if (dataspaceId >= i && dataspaceId < i + seqInfo.CloneCount)
                {
                    filePath = seqInfo.Sequence.FilePath;
                    return;
                }
                i += (int)seqInfo.CloneCount;
            }

            filePath = null;
        }

        public void FindVariable(string filePath, string variableName, out long variableId)
        {
            variableId = -1;
            foreach (var seqInfo in this.SequenceIndex)
            {
                if (seqInfo.Sequence.FilePath == filePath)
                {
                    // An unknown name, or no debug info, gives -1.
                    if (seqInfo.VariableMap == null || !seqInfo.VariableMap.TryGetValue(variableName, out variableId))
                    {
                        variableId = -1;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Finds the index of the information object associated with a name.
        /// </summary>
        /// <param name="name">Query name.</param>
        /// <param name="info"> The sequence information object that corresponds to a
        /// sequence with the given name.</param>
        /// <returns>The index of the sequence information object that corresponds to
        /// a sequence with the given name.</returns>
        internal long FindSequenceByName(string name, out RealTimeSequenceInfo info)
        {
            RealTimeSequenceInfo current = this.SequenceIndex[(int)this.CurrentSequence];
            string fullPath;
            List<string> fullPaths;
            if (current.Mappings.TryGetValue(name, out fullPaths))
            {
                // Only the first mapping is used; ambiguity was already reported while building
                // tasks.
                fullPath = fullPaths[0];
                long index = current.FullPathIndex.IndexOf(fullPath);
                if (index < 0)
                {
                    info = null;
                    return -1;
                }
                else
                {
                    info = this.SequenceIndex[(int)index];
                    return index;
                }
            }
            else
            {
                info = null;
                return -1;
            }
        }

        internal void SetContainsFaulting(bool newContainsFaulting)
        {
            this.containsFaulting = newContainsFaulting;
        }

        /// <summary>
        /// Provides the RealTimeSequence with a specific path.
        /// </summary>
        /// <param name="sequencePath">The relative path of the RealTimeSequence.</param>
        /// <returns>The RealTimeSequence with the specified path or null if that RealTimeSequence could not be reached from this.topLevel.</returns>
        public RealTimeSequence GetRealTimeSequence(string sequencePath)
        {
            RealTimeSequenceInfo relevantRtSeqInfo = this.sequenceIndex.FirstOrDefault(RTSeqInfo => RTSeqInfo.Sequence.FilePath.Equals(sequencePath));

            return relevantRtSeqInfo==null ? null : relevantRtSeqInfo.Sequence;
        }

        public RealTimeSequence GetTopLevelRealTimeSequence()
        {
            RealTimeSequenceInfo topLevelSequenceInfo = null;
            if (this.sequenceIndex.Any())
            {
                topLevelSequenceInfo = this.sequenceIndex.First();
            }

            return topLevelSequenceInfo==null ? null : topLevelSequenceInfo.Sequence;
        }

        /// <summary>
        /// Pushes the offset of the task onto the task offset stack.
        /// </summary>
        /// <param name="taskName">The name of the task to find.</param>
        /// <returns>The new top of the task offset stack.</returns>
        internal long PushTaskOffset(string taskName)
        {
            // Record the task offset
            TaskInfo targetTask = this.FindTaskByName(taskName);
            if (targetTask == null)
            {
                throw new System.InvalidOperationException(
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture, 
                        "Could not find task named '{0}'", 
                        taskName));
            }

            // Pushes must be paired with PopTaskOffset, since CurrentTaskOffset reads the top of
            // this stack.
            this.taskOffsetStack.Push(targetTask.Offset);

            return this.taskOffsetStack.Peek();
        }

        /// <summary>
        /// Pops the next task offset from the task offset stack.  This should
        /// be done after one step of a task is completed.
        /// </summary>
        /// <returns>Returns the offset of the popped task.</returns>
        internal long PopTaskOffset()
        {
            return this.taskOffsetStack.Pop();
        }

        /// <summary>
        /// Finds a task with the specified name.
        /// </summary>
        /// <param name="taskName">The name of the task to find.</param>
        /// <returns>The TaskInfo object for the task with the specified name.</returns>
        internal TaskInfo FindTaskByName(string taskName)
        {
            foreach (TaskInfo task in this.sequenceIndex[(int)this.CurrentSequence].Tasks)
            {
                if (task.TaskName == taskName)
                {
                    return task;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds an instruction to the compiled code.
        /// </summary>
        /// <param name="instructionToAdd">The instruction to be added.</param>
        /// <returns>Index of addition.</returns>
        internal long AddInstruction(Instruction instructionToAdd)
        {
            if (instructionToAdd == null)
            {
                throw new System.ArgumentNullException("instructionToAdd", "instructionToAdd cannot be null");
            }

            this.codespace.Add(instructionToAdd);
            if (this.buildDebugInfo)
            {
                // Counts the instruction against the current map node so debug lookups can map
                // instruction ids to steps.
                this.currentCodeMapNode.AddInstruction();
            }

            return (this.codespace.Count - 1);
        }

        /// <summary>
        /// Pushes an child onto the current code map.
        /// </summary>
        /// <param name="index"> index for code map.</param>
        internal void PushChild(int index)
        {
            if (this.buildDebugInfo)
            {
                this.currentCodeMapNode = this.currentCodeMapNode.PushChild(index);
            }
        }

        /// <summary>
        /// Pops a child off of the current code map.
        /// </summary>
        internal void PopChild()
        {
            if (this.buildDebugInfo)
            {
                this.currentCodeMapNode = this.currentCodeMapNode.PopChild();
            }
        }

        /// <summary>
        /// Adds a message to the message table, reusing an existing entry if present.
        /// </summary>
        /// <param name="message">The message to add.</param>
        /// <returns>The index of the message, or -1 for an empty message.</returns>
        internal int AddMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return -1;
            }

            // Identical messages share one index; the linear search makes adding n distinct
            // messages cost O(n squared).
            int index = this.messages.IndexOf(message);
            if (index >= 0)
            {
                return index;
            }

            this.messages.Add(message);
            return this.messages.Count - 1;
        }

        /// <summary>
        /// Writes the compiled code and data to a stream.
        /// </summary>
        /// <param name="result">The stream to write to.</param>
        internal void GenerateBinary(Stream result)
        {
            if (!this.compileForExecution)
            {
                throw new System.InvalidOperationException("Error generating the compiled instance. Compiler not configured for execution.");
            }

            // Write the sequence table
            result.Write(this.sequenceIndex.LongCount());
            foreach (var info in this.sequenceIndex)
            {
                result.Write(info.FirstInstruction);
            }

            // Write the codespace
            result.Write(this.InstructionCount);
            foreach (var instruction in this.codespace)
            {
                byte[] bytes = instruction.GenerateBinary();
                result.Write(bytes, 0, bytes.Length);
            }

            // Defaults come before the task table and index, in the same dataspace order used by
            // GenerateBinary below.
            this.dataspace.GenerateDefaultsBinary(ref result);

            // Write the task table
            result.Write(this.topology.TotalTasks);
            for (int task = 0; task < this.topology.TotalTasks; task++)
            {
                // The maximum call depth is repeated before every task row, followed by one offset
                // per sequence.
                result.Write(this.topology.MaximumCallDepth);
                for (int sequence = 0; sequence < this.sequenceIndex.Count; sequence++)
                {
                    result.Write(this.topology.TaskTable[task, sequence]);
                }
            }

            this.dataspace.GenerateBinary(this.topology.DataspaceList, ref result);
        }

        /// <summary>
        /// Records an event that happened during compilation.
        /// </summary>
        /// <param name="compilationEvent">The event to record.</param>
        internal void ReportEvent(CompilationEvent compilationEvent)
        {
            this.compilationEvents.Add(compilationEvent);
        }

        /// <summary>
        /// Throws if any error was reported during compilation.
        /// </summary>
        internal void AbortIfError()
        {
            // Any single error aborts; warnings alone never throw.
            foreach (CompilationEvent compilationEvent in this.compilationEvents)
            {
                if (compilationEvent.EventType == CompilationEventType.Error)
                {
                    throw new StimulusProfileCompilationException(this.compilationEvents.ToArray());
                }
            }
        }

        internal long CreateVariable(DataType type, string name, long size, long flags, DataValue defaultvalue)
        {
            // A negative task offset means an unassigned TaskInfo offset, whose initial value is
            // -1.
            if (this.CurrentSequence < 0 || this.CurrentTaskOffset < 0)
            {
                throw new System.InvalidOperationException("Cannot create a variable with no current sequence");
            }

            long id = this.dataspace.CreateVariable(this.CurrentSequence, type, name, size, flags, defaultvalue);
            if (this.buildDebugInfo)
            {
                // Debug builds require unique variable names per sequence, since Dictionary.Add
                // throws on duplicates.
                this.sequenceIndex[(int)this.currentSequence].VariableMap.Add(name, id);
            }

            return id;
        }

        internal long CreateEuChannelVariable(DataType type, string name, long size, long flags, long dataIndex, long faultIndex)
        {
            if (this.CurrentSequence < 0 || this.CurrentTaskOffset < 0)
            {
                throw new System.InvalidOperationException("Cannot create a variable with no current sequence");
            }

            long id = this.dataspace.CreateEuChannelVariable(this.CurrentSequence, type, name, size, flags, dataIndex, faultIndex);
            if (this.buildDebugInfo)
            {
                this.sequenceIndex[(int)this.currentSequence].VariableMap.Add(name, id);
            }

            return id;
        }

        internal long RequestTestVariable()
        {
            // A missing test variable is created on first request as a false Boolean; later
            // requests reuse it.
            try
            {
                return this.RequestExistingVariable(TestVariableName);
            }
            catch
            {
                DataValue defaultValue = new BooleanValue(false);
                return this.CreateVariable(defaultValue.Type, TestVariableName, defaultValue.Size, 0, defaultValue);
            }
        }

        internal long RequestExistingVariable(string name)
        {
            DataSpaceIndexEntry info;
            return this.RequestExistingVariable(name, out info);
        }

        internal long RequestExistingVariable(string name, out DataSpaceIndexEntry info)
        {
            if (this.CurrentSequence < 0)
            {
                throw new System.InvalidOperationException("Cannot request a variable with no current sequence");
            }

            return this.dataspace.RequestExistingVariable(this.CurrentSequence, name, out info);
        }

        internal long RequestTempVariable(out string name, DataType type, long size, long flags, DataValue defaultvalue)
        {
            if (this.CurrentSequence < 0)
            {
                throw new System.InvalidOperationException("Cannot request a temp variable with no current sequence");
            }

            return this.dataspace.RequestTempVariable(out name, this.CurrentSequence, type, size, flags, defaultvalue);
        }

        internal bool DoesChannelExist(string channelPath)
        {
            if (this.channelInterface != null)
            {
                return this.channelInterface.DoesChannelExist(channelPath);
            }

            // Without a channel interface any non-empty path is accepted as existing.
            return !string.IsNullOrEmpty(channelPath);
        }

        internal bool IsChannelFaultable(string channelPath)
        {
            return this.channelInterface != null && this.channelInterface.IsChannelFaultable(channelPath);
        }

        internal int GetChannelDataIndex(string channelPath)
        {
            if (this.channelInterface != null)
            {
                return this.channelInterface.GetChannelDataIndex(channelPath);
            }

            return -1;
        }

        internal int GetChannelFaultIndex(string channelPath)
        {
            if (this.channelInterface != null)
            {
                return this.channelInterface.GetChannelFaultIndex(channelPath);
            }

            return -1;
        }

        internal bool IsChannelWritable(string channelPath)
        {
            return this.channelInterface == null || this.channelInterface.IsChannelWritable(channelPath);
        }

        internal bool IsChannelOfType(string channelPath, ChannelSizeType type)
        {
            return this.channelInterface == null || this.channelInterface.IsChannelOfType(channelPath, type);
        }

        internal int GetVectorChannelSize(string channelPath)
        {
            if (this.channelInterface != null)
            {
                return this.channelInterface.GetVectorChannelSize(channelPath);
            }

            // Without a channel interface every vector channel is assumed to have size 8.
            return 8;
        }
    }
}

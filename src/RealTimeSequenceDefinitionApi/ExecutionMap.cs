using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// This class describes a hierachical grouping of instructions within a sequence
    /// </summary>
    /// <remarks>
    /// So far there are three types of elements that can be represented
    /// - whole sequences themselves, useful if you have nested sequence calls
    /// - tasks nodes (obviously), which represent a complete task
    /// - instruction group nodes, which represent a flat group of instructions (and which can be fully described by instruction numbers alone)
    /// </remarks>
    internal class ExecutionMap
    {
        /// <summary>
        /// The tasks are actually stored in a flat structure.  We use this to compute the id of the current
        /// node.
        /// </summary>
        private long taskIdOffset;

        /// <summary>
        /// The id of the data space this node belongs to
        /// </summary>
        private long dataspaceId;

        /// <summary>
        /// The id of the sequence this node belongs to.
        /// </summary>
        private long sequenceId;

        /// <summary>
        /// Expanded subsequence call nodes, keyed by sequence index, so that repeated and recursive
        /// subsequence calls reuse an already built structure
        /// </summary>
        private static Dictionary<int, ExecutionMap> cache = new Dictionary<int, ExecutionMap>();

        /// <summary>
        /// Build a data structure representing the flow of tasks in a sequence
        /// </summary>
        /// <param name="compiler">Extracted flow information</param>
        internal ExecutionMap(Compiler compiler)
            : this()
        {
            // The cache is static and keyed only by sequence index, so it must be emptied before
            // each build; otherwise subsequence nodes from a previously compiled program would be
            // reused for this one.
            ExecutionMap.cache.Clear();
            this.Name = compiler.SequenceIndex[0].Sequence.FileName;
            // The root sequence always uses data space 0, and its TaskId is 0 because it has no
            // parent, so no TaskTable lookup is made here.
            this.dataspaceId = 0;
            this.FilePath = compiler.SequenceIndex[0].Sequence.FilePath;
            this.GetInstructionBounds(compiler, 0, compiler.SequenceIndex[0].Sequence);
            this.PopulateChildren(compiler, 0, compiler.SequenceIndex[0].Sequence.Code);
        }

        /// <summary>
        /// Build a completely empty structure
        /// </summary>
        private ExecutionMap()
        {
            this.Type = ExecutionMapNodeType.SequenceCall;
            this.Name = null;
            this.Parent = null;
            this.dataspaceId = -1;
            this.sequenceId = -1;
            this.FilePath = null;
            this.Children = new List<ExecutionMap>();
            this.Status = ExecutionStatus.Stopped;
            this.Focus = ExecutionFocus.NotActive;
            this.CurrentInstruction = -1;
        }

        /// <summary>
        /// Build a single SequenceCall node
        /// </summary>
        /// <param name="compiler">The compiled result</param>
        /// <param name="sequenceIndex">The index of the sequence we are expanding</param>
        /// <param name="parent">What node contains this item</param>
        private ExecutionMap(Compiler compiler, int sequenceIndex, ExecutionMap parent)
            : this()
        {
            RealTimeSequenceInfo selectedSequence = compiler.SequenceIndex[sequenceIndex];

            this.Name = selectedSequence.Sequence.FileName;
            this.Parent = parent;
            this.FilePath = selectedSequence.Sequence.FilePath;
            this.sequenceId = sequenceIndex;
            // This reads TaskId, which walks up through Parent, so Parent must be assigned before
            // this line.
            this.dataspaceId = compiler.TaskTable[this.TaskId, this.sequenceId];
            this.GetInstructionBounds(compiler, sequenceIndex, selectedSequence.Sequence);
            this.PopulateChildren(compiler, sequenceIndex, selectedSequence.Sequence.Code);
        }

        /// <summary>
        /// Create a task node and all child nodes
        /// </summary>
        /// <param name="compiler">The compiled result</param>
        /// <param name="sequenceIndex">The index of the sequence we are creting this task in</param>
        /// <param name="task">The task to expand</param>
        /// <param name="parent">What node contains this item</param>
        private ExecutionMap(Compiler compiler, int sequenceIndex, Task task, ExecutionMap parent)
            : this()
        {
            RealTimeSequenceInfo selectedSequence = compiler.SequenceIndex[sequenceIndex];
            TaskInfo t = null;

            foreach (TaskInfo candidate in selectedSequence.Tasks)
            {
                if (candidate.TaskName == task.TaskName)
                {
                    t = candidate;
                    break;
                }
            }

            // The node type must be set to Task before anything reads TaskId or DataspaceId on
            // this node or its children, since both properties branch on it.
            this.Type = ExecutionMapNodeType.Task;
            // If no TaskInfo in the sequence has a matching TaskName, t stays null and this line
            // throws.
            this.Name = t.TaskName;
            this.Parent = parent;
            this.taskIdOffset = t.Offset;
            this.GetInstructionBounds(compiler, sequenceIndex, task);

            // Children of the task are handed to PopulateChildren one at a time, so the task node
            // itself never becomes a child of itself, while nested tasks and subsequence calls
            // under it still attach here.
            foreach (BaseNode node in task.Children)
            {
                this.PopulateChildren(compiler, sequenceIndex, node);
            }
        }

        /// <summary>
        /// Create an ExecutionMap clone of an existing node
        /// </summary>
        /// <param name="compiler">The compiled result</param>
        /// <param name="other">The source Map</param>
        /// <param name="parent">The new map's parent</param>
        private ExecutionMap(Compiler compiler, ExecutionMap other, ExecutionMap parent)
            : this()
        {
            // The clone copies structure and instruction ranges but recomputes the data space,
            // because the same subsequence called from a different task context maps to a
            // different TaskTable entry.
            this.Type = other.Type;
            this.Name = other.Name;
            this.Parent = parent;
            this.FilePath = other.FilePath;
            this.sequenceId = other.sequenceId;
            this.FirstInstruction = other.FirstInstruction;
            this.InstructionCount = other.InstructionCount;

            switch (this.Type)
            {
                case ExecutionMapNodeType.Task:
                    this.taskIdOffset = other.taskIdOffset;
                    break;

                default:
                    // Parent is already set, so TaskId reflects the new position in the tree
                    // rather than the cached node's position.
                    this.dataspaceId = compiler.TaskTable[this.TaskId, this.sequenceId];
                    break;
            }

            foreach (ExecutionMap child in other.Children)
            {
                // Children are cloned deep and re-parented to this node, so the cached template is
                // never attached to the live tree.
                this.Children.Add(new ExecutionMap(compiler, child, this));
            }
        }

        /// <summary>
        /// The text that should be displayed to identify this node
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// The full path to the sequence file for syntax highlighting
        /// </summary>
        public string FilePath { get; internal set; }

        /// <summary>
        /// Is this node a single instruction, a group of instructions, or a subsequence call
        /// </summary>
        public ExecutionMapNodeType Type { get; internal set; }

        /// <summary>
        /// The compiler assigns a unique number to each task run, which is used to correctly
        /// group variables.  This property managers this counter for us
        /// </summary>
        public long TaskId
        {
            get
            {
                // A sequence call inherits the task id of whatever encloses it; the root returns
                // 0.
                if (this.Type == ExecutionMapNodeType.SequenceCall)
                {
                    if (this.Parent == null)
                    {
                        return 0;
                    }

                    return this.Parent.TaskId;
                }

                // A non-sequence node must have a SequenceCall ancestor; the root always is one,
                // so the walk stops there. Example: offset 3 under a sequence with TaskId 5 gives
                // 8.
                ExecutionMap n = this.Parent;

                while (n.Type != ExecutionMapNodeType.SequenceCall)
                {
                    n = n.Parent;
                }

                return n.TaskId + this.taskIdOffset;
            }
        }

        /// <summary>
        /// Tasks are actually arranged in a flat structure with tags specifying where variables are
        /// accesed from.  This property takes care of managing that field for us
        /// </summary>
        public long DataspaceId
        {
            get
            {
                // Tasks share the data space of their nearest containing node, so the id is taken
                // from the parent chain.
                if (this.Type != ExecutionMapNodeType.Task)
                {
                    return this.dataspaceId;
                }

                if (this.Parent == null)
                {
                    return -1;
                }

                return this.Parent.DataspaceId;
            }
        }

        /// <summary>
        /// The node containing this node
        /// </summary>
        public ExecutionMap Parent { get; internal set; }

        /// <summary>
        /// Nodes contained within this node
        /// </summary>
        public List<ExecutionMap> Children { get; internal set; }

        /// <summary>
        /// The index of the first instruction executed by this node
        /// </summary>
        public long FirstInstruction { get; internal set; }

        /// <summary>
        /// How many instructions does this node execute
        /// </summary>
        public long InstructionCount { get; internal set; }

        /// <summary>
        /// What sort of execution mode is this node in
        /// </summary>
        public ExecutionStatus Status { get; internal set; }

        /// <summary>
        /// What should this node look like
        /// </summary>
        public ExecutionFocus Focus { get; internal set; }

        /// <summary>
        /// What line is that node executing
        /// </summary>
        public long CurrentInstruction { get; internal set; }

        /// <summary>
        /// Recursively update this sequence call and all children to indicate if they contain
        /// the current instruction, the parent of the current instruction or otherwise appear
        /// in one of the callstacks
        /// </summary>
        /// <param name="activeTask">Which call stack is currently focused?</param>
        /// <param name="taskStatus">What is the status of a specific task</param>
        /// <param name="parentTasks">What task is calling a sequence</param>
        /// <param name="callStacks">What is the specific status of a given call stack</param>
        public void UpdateStatus(long activeTask, List<ulong> taskStatus, List<ulong> parentTasks, List<List<long[]>> callStacks)
        {
            // First pass clears every node to Stopped and NotActive so that nodes absent from all
            // call stacks this time lose old highlighting.
            Queue<ExecutionMap> updateList = new Queue<ExecutionMap>();
            updateList.Enqueue(this);

            while (updateList.Count > 0)
            {
                ExecutionMap node = updateList.Dequeue();
                node.Status = ExecutionStatus.Stopped;
                node.Focus = ExecutionFocus.NotActive;

                foreach (ExecutionMap child in node.Children)
                {
                    updateList.Enqueue(child);
                }
            }

            // Tracks parent tasks already marked, so a parent shared by several running tasks is
            // walked once.
            HashSet<long> treated = new HashSet<long>();

            for (int i = 0; i < callStacks.Count; i++)
            {
                // Zero task status means the task is not running and its call stack is skipped.
                // taskStatus and parentTasks must have at least as many entries as callStacks.
                if (taskStatus[i] != 0)
                {
                    // A negative parent entry, after the cast from ulong, means no calling task.
                    // The parent is marked Waiting with ignoreStatus true, so its status stays as
                    // set elsewhere.
                    if ((long)parentTasks[i] >= 0 && !treated.Contains((long)parentTasks[i]))
                    {
                        this.MarkHierarchy(true, ExecutionStatus.Running, false, ExecutionFocus.Waiting, (long)parentTasks[i], callStacks[(int)parentTasks[i]]);
                        treated.Add((long)parentTasks[i]);
                    }

                    // Status values are cast straight from the reported numbers to
                    // ExecutionStatus. Only the task matching activeTask gets Active focus.
                    this.MarkHierarchy(false, (ExecutionStatus)(int)taskStatus[i],
                                       false, activeTask == i ? ExecutionFocus.Active : ExecutionFocus.NotActive, i, callStacks[i]);
                }
            }
        }

        /// <summary>
        /// Convert current call map into a string expression for debugging purposes
        /// </summary>
        /// <returns>An XML String</returns>
        public override string ToString()
        {
            return this.ToString(0);
        }

        /// <summary>
        /// Generate a set of tabs to lineup the call stack string versions
        /// </summary>
        /// <param name="depth">How many tabs to add</param>
        /// <returns>The requested number of tabs</returns>
        private static string DepthString(int depth)
        {
            // Zero or negative depth gives no indentation.
            if (depth <= 0)
            {
                return string.Empty;
            }

            StringBuilder b = new StringBuilder();

            for (int i = 0; i < depth; i++)
            {
                b.Append("\t");
            }

            return b.ToString();
        }

        /// <summary>
        /// Update the status of a given callstack
        /// </summary>
        /// <param name="ignoreStatus">Update status information</param>
        /// <param name="status">What status to mark everything</param>
        /// <param name="ignoreFocus">Ignore updating task focus information</param>
        /// <param name="focus">What visual indication does this node get</param>
        /// <param name="taskId">What task has this callstack</param>
        /// <param name="callStack">The call stack to mark</param>
        private void MarkHierarchy(bool ignoreStatus, ExecutionStatus status, bool ignoreFocus, ExecutionFocus focus, long taskId, List<long[]> callStack)
        {
            // Breadth-first search for the top node whose data space, task and instruction range
            // contain the outermost call stack frame. If none matches, current stays null and the
            // loop below throws. callStack must not be empty.
            ExecutionMap current = null;

            Queue<ExecutionMap> candidates = new Queue<ExecutionMap>();
            candidates.Enqueue(this);

            while (candidates.Count > 0)
            {
                ExecutionMap testMap = candidates.Dequeue();

                // We always look at callStack[0], because we always want to start at the top and flow our way down
                if (testMap.DataspaceId == callStack[0][0] && testMap.TaskId == taskId &&
                    testMap.FirstInstruction <= callStack[0][1] && testMap.FirstInstruction + testMap.InstructionCount > callStack[0][1])
                {
                    current = testMap;
                    break;
                }

                foreach (ExecutionMap child in testMap.Children)
                {
                    candidates.Enqueue(child);
                }
            }

            int index = 0;

            do
            {
                // Each step either descends one child deeper within the same frame or, when no
                // child contains the pointer, moves on to the next frame while keeping the node.
                // This way a frame's call moves down into the subsequence node for the next frame.
                ExecutionMap previousNode = current;

                if (!ignoreStatus)
                {
                    current.Status = status;
                }

                // An Active focus is never downgraded, so marking a parent as Waiting cannot hide
                // the focused task's path.
                if (!ignoreFocus && current.Focus != ExecutionFocus.Active)
                {
                    current.Focus = focus;
                }

                long[] activeInstructionPointer = callStack[index];

                // CurrentInstruction is set only when the frame's pointer lies inside this node's
                // range: FirstInstruction <= pointer < FirstInstruction + InstructionCount.
                if (current.FirstInstruction <= activeInstructionPointer[1] && current.FirstInstruction + current.InstructionCount > activeInstructionPointer[1])
                {
                    current.CurrentInstruction = activeInstructionPointer[1];
                }

                foreach (ExecutionMap child in current.Children)
                {
                    if (child.DataspaceId == activeInstructionPointer[0] && child.FirstInstruction <= activeInstructionPointer[1] &&
                        child.FirstInstruction + child.InstructionCount > activeInstructionPointer[1])
                    {
                        current = child;
                        break;
                    }
                }

                if (previousNode == current)
                {
                    index++;
                }
            }
            while (index < callStack.Count);
        }

        /// <summary>
        /// The compilation structure is a hierarchy of actions that matches the way
        /// a sequence is compiled.  This method turns tasks, expressions and action
        /// statements into outline objects that matche the structure of the sequence.
        /// We do so recursively to be able to descend into nested code.
        /// </summary>
        /// <param name="compiler">The container for the original sequence structure</param>
        /// <param name="index">The sequence this node belongs to</param>
        /// <param name="node">The current structure node</param>
        private void PopulateChildren(Compiler compiler, int index, BaseNode node)
        {
            // Expressions are searched recursively for nested calls; Task nodes become their own
            // subtree and are not searched again here.
            foreach (BaseNode child in node.Children)
            {
                if (child is Expression)
                {
                    Expression exp = child as Expression;

                    if (exp.Operation == Operator.SubsequenceCall)
                    {
                        RealTimeSequenceInfo selectedSequence = compiler.SequenceIndex[index];
                        // The called sequence is found by turning the identifier's mapped full
                        // path into a position in FullPathIndex. A path not found gives -1.
                        int subsequenceIndex = selectedSequence.FullPathIndex.IndexOf(selectedSequence.Mappings[exp.Identifier][0]);

                        // We cache these so that we can detect when we are recursively calling the same subsequence and
                        // generate the correct element when we have recursive calls
                        if (!ExecutionMap.cache.ContainsKey(subsequenceIndex))
                        {
                            ExecutionMap.cache.Add(subsequenceIndex, new ExecutionMap(compiler, subsequenceIndex, this));
                        }

                        // Every call site gets its own clone so that each one has its own Parent
                        // and data space, even when the cached template is shared.
                        this.Children.Add(new ExecutionMap(compiler, ExecutionMap.cache[subsequenceIndex], this));
                    }
                }
                else if (child is Task)
                {
                    Task t = child as Task;
                    this.Children.Add(new ExecutionMap(compiler, index, t, this));
                    continue;
                }

                this.PopulateChildren(compiler, index, child);
            }
        }

        /// <summary>
        /// Determine what instructions are executed by a specific node
        /// </summary>
        /// <param name="compiler">The compiled respose, containing the indexes for every node</param>
        /// <param name="index">What sequenece are we examining</param>
        /// <param name="node">The node in question</param>
        private void GetInstructionBounds(Compiler compiler, int index, BaseNode node)
        {
            InstructionMap nodeMap = compiler.SequenceIndex[index].CodeMap;
            // The BaseNode path of child positions is followed through the parallel InstructionMap
            // tree. If a position has no matching child, the walk stays at the last matched node,
            // giving a wider range.
            List<int> path = node.ComputeNodePath();
            InstructionMap current = nodeMap;

            foreach (int nodeIndex in path)
            {
                foreach (InstructionMap future in current.Children)
                {
                    if (future.Index == nodeIndex)
                    {
                        current = future;
                        break;
                    }
                }
            }

            this.FirstInstruction = current.FirstInstruction;
            this.InstructionCount = current.InstructionCount;
        }

        /// <summary>
        /// Convert current call map into a string expression for debugging purposes
        /// </summary>
        /// <param name="depth">How deep inside the sequence call stack we are</param>
        /// <returns>An XML String</returns>
        private string ToString(int depth)
        {
            StringBuilder b = new StringBuilder();
            // The end value is inclusive: start 10, count 4 prints From 10 To 13. A node with zero
            // instructions prints To one less than From.
            b.AppendFormat(CultureInfo.InvariantCulture, "{5}<{4} Name=\"{0}\" TaskId=\"{1}\" DataspaceId=\"{2}\" FilePath=\"{3}\" From=\"{6}\" To=\"{7}\">\r\n", this.Name, this.TaskId, this.DataspaceId, this.FilePath, this.Type, ExecutionMap.DepthString(depth), this.FirstInstruction, this.FirstInstruction + this.InstructionCount - 1);

            foreach (ExecutionMap child in this.Children)
            {
                b.Append(child.ToString(depth + 1));
            }

            b.AppendFormat(CultureInfo.InvariantCulture, "{1}</{0}>\r\n", this.Type, ExecutionMap.DepthString(depth));

            return b.ToString();
        }
    }
}

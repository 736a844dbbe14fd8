using System.Collections.Generic;
using NationalInstruments.VeriStand.Data;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Necessary utility class to help writing values in binary
    /// as well as interacting with the compiler.
    /// </summary>
    internal static class StreamExtension
    {
        /// <summary>
        /// Extension method for writing a value to a stream.
        /// </summary>
        /// <param name="result">The stream to write the value to.</param>
        /// <param name="value">The value to write.</param>
        internal static void Write(this System.IO.Stream result, long value)
        {
            // BitConverter uses machine byte order, so the output is little-endian on the
            // platforms .NET Framework runs on.
            result.Write(System.BitConverter.GetBytes(value), 0, sizeof(long));
        }
    }

    /// <summary>
    /// Class that contains parsed information that was applicable to a single subsequence
    /// when the input profile was parsed.
    /// </summary>
    internal class RealTimeSequenceInfo
    {
        /// <summary>
        /// The real-time sequence in question.
        /// </summary>
        private readonly RealTimeSequence sequence;
        
        /// <summary>
        /// The path of the subsequences that this subsequence depends on.
        /// </summary>
        private readonly List<string> sequenceIndex;

        /// <summary>
        /// The list of tasks.
        /// </summary>
        private readonly List<TaskInfo> tasks;

        /// <summary>
        /// The number of clones that this sequence has.
        /// </summary>
        private long clonecount;

        /// <summary>
        /// The total number of tasks.
        /// </summary>
        private long totaltaskcount;

        /// <summary>
        /// Set of tasks that may have called into one of the sequence's tasks.
        /// </summary>
        private readonly HashSet<long> visitedFromTask;

        /// <summary>
        /// Mappings in aggregate relative paths.
        /// </summary>
        private readonly Dictionary<string, List<string>> mappings;

        /// <summary>
        /// The index of the first instruction that will be in the compiled codespace.
        /// </summary>
        private long firstInstruction;

        /// <summary>
        /// Instruction Map Root for the sequence
        /// </summary>
        private InstructionMap codeMap;

        /// <summary>
        /// Mapping of variable name to variable id for the sequence
        /// </summary>
        private Dictionary<string, long> variableMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeSequenceInfo"/> class.
        /// </summary>
        public RealTimeSequenceInfo(RealTimeSequence Sequence, List<string> SequenceIndex, Compiler compiler)
        {
            this.sequence = Sequence;
            this.sequenceIndex = SequenceIndex;
            // Alias mappings are taken once at construction; later reference changes are not seen.
            this.mappings = Sequence.References.GetAliasMappings(null);

            this.tasks = new List<TaskInfo>();

            this.clonecount = 0;
            this.totaltaskcount = 0;
            this.visitedFromTask = new HashSet<long>();

            this.firstInstruction = 0;

            this.codeMap = null;
            this.variableMap = null;

            // When this class is used at runtime, the semantics checks that verify
            // the integrity of the inputs have been skipped. Specifically, parent
            // tasks are created for each sequence, assuming that if none are explicitly
            // used, all statements are in the parent task.  If there are no statements
            // in any tasks, an exception will be thrown for trying to generate a
            // DataSpaceIndexEntry with no valid name.
            //
            // At profile compile time, semantics checks are run, but not reported to the
            // user.  If there are no statements in a task at compile time, this error
            // will be caught.  But if a task with no statements is used within an RT
            // Sequence, the execution-time engine must account for that and *not* create
            // that DataSpaceIndexEntry.
            this.HandleTask(-1, "$__Parent_Task__$", this.sequence.Code, null, compiler);
        }

        /// <summary>
        /// Searches for the task with the specified name and creates one if one does not exist.
        /// Also, adds a new child task (or its id).
        /// </summary>
        /// <param name="name">The name of the task to search for and/or create.</param>
        /// <param name="parentTask">The id of the parent task.</param>
        /// <returns>The id of the task with the specified name.</returns>
        private int CreateTask(string name, long parentTask, Task task, Compiler compiler)
        {
            foreach (TaskInfo taskInfo in this.tasks)
            {
                // The implicit parent task passes a null Task, so it never reports a duplicate;
                // duplicates are still added, so FindTaskByName returns only the first.
                if (task != null && taskInfo.TaskName == name)
                {
                    compiler.ReportEvent(CompilationEvent.DuplicateTaskName(task));
                }
            }

            this.tasks.Add(new TaskInfo(name, parentTask));
            return this.tasks.Count - 1;
        }

        /// <summary>
        /// Adds a sequence call to a task.
        /// </summary>
        /// <param name="id">The id of the task to add the call to.</param>
        /// <param name="call">The subsequence call to be added as a call.</param>
        private void AddCallToTask(long id, Expression call, Compiler compiler)
        {
            if (id < 0 || id >= this.tasks.Count)
            {
                throw new System.ArgumentException("That task Id does not exist", "id");
            }

            string identifier = call.Identifier;
            if (this.mappings.ContainsKey(identifier))
            {
                // An alias resolving to several paths is reported as ambiguous and no call is
                // recorded.
                if (this.mappings[identifier].Count != 1)
                {
                    compiler.ReportEvent(CompilationEvent.AmbiguousCall(call));
                    return;
                }

                // Merge the new references into the main references
                if (this.sequenceIndex.IndexOf(this.mappings[identifier][0]) >= 0)
                {
                    this.tasks[(int)id].AddCall(this.sequenceIndex
                        .IndexOf(this.mappings[identifier][0]));
                }
            }
        }

        /// <summary>
        /// Looks for calls and task definitions in the specified node. If a task was
        /// defined then a new task will be created and if a call was made then it
        /// will be added to the relevant task.
        /// </summary>
        /// <param name="previousId">The id of the parent task.</param>
        /// <param name="name">The name of the task.</param>
        /// <param name="node">The root node of the stimulus profile.</param>
        /// <returns>The id of the created task.</returns>
        private long HandleTask(long previousId, string name, BaseNode node, Task task, Compiler compiler)
        {
            long taskId = this.CreateTask(name, previousId, task, compiler);

            Queue<BaseNode> subNodes = new Queue<BaseNode>();
            subNodes.Enqueue(node);
            long maximumDepth = taskId;

            // Breadth-first walk; nested Multitask nodes recurse instead of being queued, so their
            // calls belong to the nested task.
            while (subNodes.Count > 0)
            {
                // Get the next unparsed node
                BaseNode parseNode = subNodes.Dequeue();

                // For multitask statements (nested tasks) call ourselves on each task
                if (parseNode.GetType() == typeof(Multitask))
                {
                    long nextPreviousId = taskId;
                    foreach (Task subNode in ((Multitask)parseNode).Tasks)
                    {
                        // Each sibling task records the previous sibling as its predecessor,
                        // chaining siblings in declaration order for parameter-space layout.
                        nextPreviousId = HandleTask(nextPreviousId, subNode.TaskName, subNode.Body, subNode, compiler);
                        this.Tasks[(int)taskId].Children.Add(nextPreviousId);
                    }

                    // Tracks the highest task id created, though the method returns taskId, not
                    // this value.
                    maximumDepth = (nextPreviousId > maximumDepth) ? nextPreviousId : maximumDepth;
                }
                else
                {
                    // Add other nodes to the queue and add calls to the tasks
                    foreach (var subNode in parseNode.Children)
                    {
                        subNodes.Enqueue(subNode);
                    }

                    if (parseNode.GetType() == typeof(Expression))
                    {
                        Expression expression = (Expression)parseNode;
                        if (expression.Operation == Operator.SubsequenceCall)
                        {
                            this.AddCallToTask(taskId, expression, compiler);
                        }
                    }
                }
            }

            return taskId;
        }

        public List<TaskInfo> Tasks
        {
            get
            {
                return this.tasks;
            }
        }

        public HashSet<long> VisitedFromTask
        {
            get
            {
                return this.visitedFromTask;
            }
        }

        public long CloneCount
        {
            get
            {
                return this.clonecount;
            }

            set
            {
                this.clonecount = value;
            }
        }

        public long TotalTaskCount
        {
            get
            {
                return this.totaltaskcount;
            }

            set
            {
                this.totaltaskcount = value;
            }
        }

        public RealTimeSequence Sequence
        {
            get
            {
                return this.sequence;
            }
        }

        public long ParameterCount
        {
            get
            {
                return Sequence.Variables.Parameters.Variables.Length;
            }
        }

        /// <summary>
        /// Gets or sets the index of the first instruction that will be in the compiled codespace.
        /// </summary>
        public long FirstInstruction
        {
            get { return firstInstruction; }
            set { firstInstruction = value; }
        }

        /// <summary>
        /// Gets a copy of the aggregated relative path mappings.
        /// </summary>
        public Dictionary<string, List<string>> Mappings
        {
            get { return new Dictionary<string, List<string>>(this.mappings); }
        }

        /// <summary>
        /// Gets the aggregated full path index.
        /// </summary>
        public List<string> FullPathIndex
        {
            get { return new List<string>(this.sequenceIndex); }
        }

        /// <summary>
        /// Gets or sets the instruction map.
        /// </summary>
        public InstructionMap CodeMap
        {
            get { return this.codeMap; }
            set { this.codeMap = value; }
        }

        /// <summary>
        /// Gets or sets the variable map.
        /// </summary>
        public Dictionary<string, long> VariableMap
        {
            get { return this.variableMap; }
            set { this.variableMap = value; }
        }
    }
}

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Loads a sequence and every subsequence it calls, finds recursive calls, and lays out the
    /// tasks and data spaces of the whole call tree.
    /// Tasks: each task of a sequence gets an offset relative to the task its sequence is called
    /// from, so that the calling task's id plus the offset is unique in the whole tree. A task
    /// reserves room for the tasks of the sequences it calls (calls in one task run one after
    /// another, so they share that room) and then for its subtasks, which run in parallel.
    /// Data spaces: a sequence called from k different tasks gets k instances; instance ids are
    /// contiguous per sequence in sequence order, the top level's first instance is 0, and the
    /// nested tasks of a sequence share its instance.
    /// </summary>
    internal class TopologyAnalyzer
    {
        private readonly List<RealTimeSequenceInfo> sequences = new List<RealTimeSequenceInfo>();
        private readonly List<string[]> recursivePaths = new List<string[]>();
        private readonly Dictionary<int, long> sizes = new Dictionary<int, long>();
        private readonly List<long[]> taskUses = new List<long[]>();
        private readonly List<List<long>> callers = new List<List<long>>();

        internal TopologyAnalyzer(string topLevelPath, Compiler compiler, Dictionary<string, RealTimeSequence> preloaded)
        {
            var paths = new List<string>();
            var loaded = new List<RealTimeSequence>();
            RealTimeSequence top = null;
            string topKey = preloaded != null && preloaded.ContainsKey(topLevelPath) ? topLevelPath : Path.GetFullPath(topLevelPath);
            if (preloaded != null && preloaded.TryGetValue(topKey, out top)) { }
            else if (File.Exists(topKey))
            {
                top = Load(topKey, compiler, null);
            }
            else
            {
                compiler.ReportEvent(CompilationEvent.TopLevelSequenceFileDoesNotExist(topLevelPath));
            }

            if (top != null)
            {
                paths.Add(topKey);
                loaded.Add(top);
            }

            // Breadth first: every called file is listed before any RealTimeSequenceInfo is made,
            // because each one records its calls by their position in this list.
            for (int i = 0; i < loaded.Count; i++)
            {
                foreach (string path in loaded[i].FindAllCalledSubsequencePaths(compiler))
                {
                    if (paths.Contains(path))
                    {
                        continue;
                    }
                    RealTimeSequence sequence;
                    if (!compiler.PreLoadedSequences.TryGetValue(path, out sequence))
                    {
                        sequence = Load(path, compiler, loaded[i]);
                    }
                    if (sequence != null)
                    {
                        paths.Add(path);
                        loaded.Add(sequence);
                    }
                }
            }

            foreach (RealTimeSequence sequence in loaded)
            {
                sequences.Add(new RealTimeSequenceInfo(sequence, paths, compiler));
                callers.Add(new List<long>());
            }

            TaskTable = new long[0, 0];
            DataspaceList = new long[0];
            if (sequences.Count == 0)
            {
                return;
            }

            FindRecursion(0, new List<int>());
            for (int i = 0; i < sequences.Count; i++)
            {
                AssignOffsets(i, 0, 0, new HashSet<int>());
            }
            TotalTasks = Size(0, new HashSet<int>());
            Visit(0, 0, 1, new HashSet<int>());

            var instances = new long[sequences.Count];
            var dataspaces = new List<long>();
            for (int i = 0; i < sequences.Count; i++)
            {
                instances[i] = dataspaces.Count;
                sequences[i].CloneCount = callers[i].Count;
                dataspaces.AddRange(Enumerable.Repeat((long)i, callers[i].Count));
            }
            DataspaceList = dataspaces.ToArray();

            TaskTable = new long[TotalTasks, sequences.Count];
            for (int task = 0; task < TotalTasks; task++)
            {
                for (int i = 0; i < sequences.Count; i++)
                {
                    TaskTable[task, i] = -1;
                }
            }
            foreach (long[] use in taskUses)
            {
                int sequence = (int)use[1];
                TaskTable[use[0], sequence] = instances[sequence] + callers[sequence].IndexOf(use[2]);
            }
        }

        internal bool Recursion
        {
            get { return recursivePaths.Count > 0; }
        }

        internal IEnumerable<string[]> RecursivePaths
        {
            get { return recursivePaths; }
        }

        internal IList<RealTimeSequenceInfo> Sequences
        {
            get { return sequences; }
        }

        internal long TotalTasks { get; private set; }

        internal long MaximumCallDepth { get; private set; }

        internal long[,] TaskTable { get; private set; }

        internal long[] DataspaceList { get; private set; }

        private static RealTimeSequence Load(string path, Compiler compiler, RealTimeSequence caller)
        {
            try
            {
                return new RealTimeSequence(path, compiler.CompileForExecution);
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException || e is VeriStandException
                                      || e is SequenceFileParseException || e is UnauthorizedAccessException)
            {
                compiler.ReportEvent(CompilationEvent.SequenceFileParseError(caller, path, e.Message));
                return null;
            }
        }

        private IEnumerable<int> Calls(int sequence)
        {
            return sequences[sequence].Tasks.SelectMany(t => t.SequenceCalls).Distinct().Select(c => (int)c);
        }

        private void FindRecursion(int sequence, List<int> stack)
        {
            stack.Add(sequence);
            foreach (int called in Calls(sequence))
            {
                int start = stack.IndexOf(called);
                if (start >= 0)
                {
                    recursivePaths.Add(stack.Skip(start).Concat(new[] { called })
                        .Select(s => sequences[s].Sequence.FilePath).ToArray());
                }
                else
                {
                    FindRecursion(called, stack);
                }
            }
            stack.RemoveAt(stack.Count - 1);
        }

        /// <summary>
        /// The task ids a call of the sequence takes, counting the calling task's own.
        /// </summary>
        private long Size(int sequence, HashSet<int> onPath)
        {
            long size;
            if (sizes.TryGetValue(sequence, out size))
            {
                return size;
            }
            if (!onPath.Add(sequence))
            {
                return 1;
            }
            size = TaskSize(sequence, 0, onPath);
            onPath.Remove(sequence);
            sizes[sequence] = size;
            sequences[sequence].TotalTaskCount = size;
            return size;
        }

        private long CalledRoom(int sequence, int task, HashSet<int> onPath)
        {
            return sequences[sequence].Tasks[task].SequenceCalls.Select(c => Size((int)c, onPath) - 1).DefaultIfEmpty(0).Max();
        }

        private long TaskSize(int sequence, int task, HashSet<int> onPath)
        {
            return 1 + CalledRoom(sequence, task, onPath)
                + sequences[sequence].Tasks[task].Children.Sum(child => TaskSize(sequence, (int)child, onPath));
        }

        private void AssignOffsets(int sequence, int task, long offset, HashSet<int> onPath)
        {
            TaskInfo info = sequences[sequence].Tasks[task];
            info.Offset = offset;
            onPath.Add(sequence);
            info.Subtasks = TaskSize(sequence, task, onPath) - 1;
            long next = offset + 1 + CalledRoom(sequence, task, onPath);
            foreach (long child in info.Children)
            {
                AssignOffsets(sequence, (int)child, next, onPath);
                next += TaskSize(sequence, (int)child, onPath);
            }
        }

        /// <summary>
        /// Walks the call tree: the sequence runs in the task with id callingTask.
        /// </summary>
        private void Visit(int sequence, long callingTask, long depth, HashSet<int> onPath)
        {
            if (!onPath.Add(sequence))
            {
                return;
            }
            MaximumCallDepth = Math.Max(MaximumCallDepth, depth);
            RealTimeSequenceInfo info = sequences[sequence];
            if (info.VisitedFromTask.Add(callingTask))
            {
                callers[sequence].Add(callingTask);
            }
            foreach (TaskInfo task in info.Tasks)
            {
                long taskId = callingTask + task.Offset;
                taskUses.Add(new[] { taskId, sequence, callingTask });
                foreach (long called in task.SequenceCalls)
                {
                    Visit((int)called, taskId, depth + 1, onPath);
                }
            }
            onPath.Remove(sequence);
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// This class holds information about a task.
    /// </summary>
    internal class TaskInfo
    {
        /// <summary>
        /// Set of sequences (indices, not ids) that this task calls.
        /// </summary>
        private readonly HashSet<long> sequenceCalls;

        /// <summary>
        /// Offset of this task into the parameter space.
        /// </summary>
        private long offset;

        /// <summary>
        /// Name of this task.
        /// </summary>
        private readonly string taskname;

        /// <summary>
        /// Id of the task that precedes this task in the parameter space.
        /// </summary>
        private readonly long previousTask;

        /// <summary>
        /// Number of subtasks this task directly calls.
        /// </summary>
        private long subtasks;

        /// <summary>
        /// Task children
        /// </summary>
        private List<long> childTasks;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskInfo"/> class.
        /// </summary>
        /// <param name="TaskName">The name of the task that this object represents.</param>
        /// <param name="PreviousTask">The id of the task that precedes this task in the parameter space.</param>
        public TaskInfo(string TaskName, long PreviousTask)
        {
            this.sequenceCalls = new HashSet<long>();
            // An offset of -1 means unassigned; the compiler rejects variable creation while such
            // an offset is current.
            this.offset = -1;
            this.taskname = TaskName;
            this.previousTask = PreviousTask;
            // -1 means the subtask count has not been computed yet.
            this.subtasks = -1;
            this.childTasks = new List<long>();
        }

        /// <summary>
        /// Adds a sequence call to the set of sequence calls associated with this task.
        /// </summary>
        /// <param name="id">The id of the sequence to add.</param>
        public void AddCall(long id)
        {
            // The set ignores repeated calls to the same sequence index.
            this.sequenceCalls.Add(id);
        }

        public long[] SequenceCalls
        {
            get
            {
                return this.sequenceCalls.ToArray();
            }
        }

        /// <summary>
        /// Gets and sets the offset of this task into the parameter space.
        /// </summary>
        public long Offset
        {
            get
            {
                return this.offset;
            }

            set
            {
                this.offset = value;
            }
        }

        public string TaskName
        {
            get
            {
                return this.taskname;
            }
        }

        public long PreviousTask
        {
            get
            {
                return this.previousTask;
            }
        }

        /// <summary>
        /// Gets and sets the number of subtasks this task directly calls.
        /// </summary>
        /// <remarks>
        /// Of the subsequences that this task calls, this is the total
        /// number of tasks that those calls reference.  This may be greater
        /// than the number of calls to different sequences since those
        /// sequences may have multiple tasks themselves.
        /// </remarks>
        public long Subtasks
        {
            get
            {
                return this.subtasks;
            }

            set
            {
                this.subtasks = value;
            }
        }

        /// <summary>
        /// Gets the list of children task ids.
        /// </summary>
        public List<long> Children
        {
            get
            {
                return this.childTasks;
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Globalization;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Simple node that posses the ability to stop another task when executed
    /// </summary>
    public class StopTask : Statement, IEquatable<StopTask>
    {
        /// <summary>
        /// The name of the task to stop
        /// </summary>
        private string taskname;

        /// <summary>
        /// Initializes a new instance of the <see cref="StopTask"/> class
        /// </summary>
        public StopTask()
        {
            // The field is assigned directly, which skips identifier validation and change
            // notification for the default name.
            taskname = "TaskName";
            Uid = ResXKeys.StopTask;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StopTask"/> class
        /// </summary>
        /// <param name="node">Node to duplicate</param>
        public StopTask(StopTask node) : base(node)
        {
            // The name is copied into the field without validation, since the source node already
            // passed the setter.
            taskname = node.TaskName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StopTask"/> class
        /// </summary>
        /// <param name="taskName">Name to assign to the task to stop</param>
        public StopTask(string taskName) : this()
        {
            TaskName = taskName;
        }

        /// <summary>
        /// Gets or sets the name of the task to stop
        /// </summary>
        /// <value>The name of the task to stop.</value>
        /// <remarks>This value cannot be null or empty and must match the name of a task within the containing case block</remarks>
        [PropertyUIDisplay("Task Name")]
        public string TaskName
        {
            get
            {
                return taskname;
            }
            set
            {
                // Null, empty and malformed names are rejected here.
                if (!Utilities.IsValidIdentifier(value))
                {
                    throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, Resources.InvalidIdentifier, value), "value");
                }
                if (taskname != value)
                {
                    taskname = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("TaskName"));
                }
            }
        }

        /// <summary>
        /// Allocates data for the current node; any supporting nodes must be allocated in this method
        /// </summary>
        /// <param name="compiler">Reference to the <see cref="Compiler"/> instance that is used to construct the set of variables
        /// available at run-time</param>
        internal override void AllocateData(Compiler compiler)
        {
            // does not allocate data
        }

        /// <summary>
        /// Generates the set of instructions required to represent the current node.
        /// If the instructions may be modified by children they are pushed such that the current programElement context
        /// is used.  Likewise, once the child instructions are complete the programElement must be popped.
        /// </summary>
        /// <param name="compiler">Reference to the <see cref="Compiler"/> instance that is used to construct the set of instructions
        /// executed at run-time</param>
        internal override void Compile(Compiler compiler)
        {
            compiler.PushChild(Index);

            // A missing task is reported, and compilation still continues with an offset target of
            // 0.
            TaskInfo targetTask = compiler.FindTaskByName(TaskName);
            if (targetTask == null)
            {
                compiler.ReportEvent(CompilationEvent.TaskDoesNotExist(this, TaskName));
            }

            // The target is encoded relative to the current task. For example, a found task at
            // offset 40 compiled from offset 10 gives 30.
            compiler.AddInstruction(Instruction.StopTask(String.Empty,
                ((targetTask == null) ? 0 : (int)targetTask.Offset) - (int)compiler.CurrentTaskOffset));

            compiler.PopChild();
        }

        /// <summary>
        /// Returns true if the child node at the specified index is protected from removal.  
        /// This class does not support child removal so the method always returns true.
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        internal override bool CheckRemoveProtection(int Index)
        {
            return true;
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            return false;
        }
        #region IEquatable<StopTask> Members

        public bool Equals(StopTask other)
        {
            if (other == null)
            {
                return false;
            }

            // Equality looks only at TaskName. Description and other base fields are ignored.
            return (this.TaskName.Equals(other.TaskName));
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return new { TaskName }.GetHashCode();
        }

        public override bool Equals(Statement other)
        {
            StopTask stopTask = other as StopTask;
            if (stopTask == null) { return false; }
            return this.Equals(stopTask);
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.Data;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents a construct that runs two or more interior tasks in parallel.
    /// </summary>
    public class Multitask : Statement, System.IEquatable<Multitask>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Multitask"/>
        /// class.
        /// </summary>
        public Multitask()
        {
            Uid = ResXKeys.MultiTask;
        }

        /// <summary>
        /// Creates a copy of a multitask node with the same properties as the specified multitask node.
        /// </summary>
        /// <param name="node">The multitask node to copy.</param>
        public Multitask(Multitask node)
            : base(node)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Multitask"/>
        /// class with the specified collection of tasks.
        /// </summary>
        /// <param name="tasks">The parallel tasks that will be executed.</param>
        public Multitask(Task[] tasks)
            : this()
        {
            Tasks = tasks;
        }

        /// <summary>
        /// Gets or sets the tasks that will be executed in parallel.
        /// </summary>
        [XmlElement(ElementName = "Task")]
        public Task[] Tasks
        {
            get
            {
                var tasks = new List<Task>();
                foreach (Task task in GetChildren())
                    tasks.Add(task);
                return tasks.ToArray();
            }

            set
            {
                ClearChildren();
                if (value != null)
                    foreach (var task in value)
                        AppendChild(task);
            }
        }

        /// <summary>
        /// Appends a task to this multitask's collection of tasks.
        /// </summary>
        /// <param name="task">The task to append.</param>
        public void AddTask(Task task)
        {
            AppendChild(task);
        }

        /// <summary>
        /// Clears the tasks from this multitask.
        /// </summary>
        public void ClearTasks()
        {
            ClearChildren();
        }

        internal override void AllocateData(Compiler compiler)
        {
            foreach (Task task in Tasks)
                task.AllocateData(compiler);
        }

        internal override void Compile(Compiler compiler)
        {
            compiler.PushChild(Index);
            // Task offsets are sent relative to the enclosing task offset captured here.
            long offset = compiler.CurrentTaskOffset;

            Instruction currentInstruction = null;
            foreach (var task in Tasks)
            {
                // The fork starts the task at InstructionCount + 2, just past the branch, so the
                // task body follows the fork and the branch.
                compiler.AddInstruction(
                    Instruction.Fork(task.TaskName,
                    (int)(compiler.PushTaskOffset(task.TaskName) - offset),
                    (int)(compiler.InstructionCount + 2)));
                // The branch target is not known until the body has been compiled, so it is
                // patched after Compile.
                currentInstruction = Instruction.Branch(string.Empty, -1);
                compiler.AddInstruction(currentInstruction);

                task.Compile(compiler);

                // This patch makes the parent skip the inline task body.
                currentInstruction.operand1 = (uint)compiler.InstructionCount;

                compiler.PopTaskOffset();
            }

            // All tasks are forked before any wait, so they run in parallel; the parent then waits
            // on each one in turn.
            foreach (var task in Tasks)
            {
                compiler.AddInstruction(
                    Instruction.WaitTask(string.Empty,
                    (int)(compiler.PushTaskOffset(task.TaskName) - offset)));
                compiler.PopTaskOffset();
            }

            compiler.PopChild();
        }

        internal override bool CheckRemoveProtection(int Index)
        {
            return false;
        }

        internal override bool IsChildTypeInsertableAt(int index, System.Type type)
        {
            return type == typeof(Task) && 0 <= index && index <= Children.Count;
        }

        /// <summary>
        /// Indicates whether the specified Mutitask instance has the same value
        /// as the current instance.
        /// </summary>
        /// <param name="other">The Mutitask instance to compare.</param>
        /// <returns><c>true</c> if the Mutitask instance has the same value as
        /// the current instance; otherwise, <c>false</c>.</returns>
        public bool Equals(Multitask other)
        {
            if (other == null) return false;
            // Task order matters for equality.
            return Tasks.SequenceEqual(other.Tasks);
        }

        /// <summary>
        /// Returns the hash code for the current instance.
        /// </summary>
        /// <returns>A hash code for the current Multitask Instance.</returns>
        public override int GetHashCode()
        {
            int hashCode = 0;
            foreach (var task in Tasks)
                hashCode ^= new { task }.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Indicates whether the specified Statement is a Multitask and has the same
        /// value as the current instance.
        /// </summary>
        /// <param name="other">The Multitask instance to compare.</param>
        /// <returns><c>true</c> if the Mutitask instance has the same value as
        /// the current instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(Statement other)
        {
            Multitask o = other as Multitask;
            if (o == null)
                return false;
            return Equals(o);
        }
    }
}

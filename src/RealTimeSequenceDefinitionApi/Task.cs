using System;
using System.Globalization;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
   /// <summary>Represents a routine in the sequence.</summary>
   public class Task : CodeSection
   {
      private string taskname;

      /// <summary>Initializes a new instance of the Task class.</summary>
      /// <remarks>The "TaskName" name value is automatically created.</remarks>
      public Task()
      {
         // A placeholder that passes IsValidIdentifier, so a default task still has a legal name.
         taskname = "TaskName";
         Uid = ResXKeys.Task;
		}

		/// <summary>Initializes a new instance of a Task class.</summary>
		/// <param name="node">A Task object.</param>
		public Task(Task node) : base(node)
		{
			// The name is copied straight from the field, bypassing the TaskName validation and
			// the change event.
			taskname = node.taskname;
		}

		/// <summary>Initializes a new instance of a Task class.</summary>
		/// <param name="taskName">string specifying the name.</param>
		public Task(string taskName)
		  : this()
      {
         TaskName = taskName;
      }

      /// <summary>Initializes a new instance of a Task class.</summary>
      /// <param name="taskName">A string specifying the name.</param>
      /// <param name="body">a Block node specifying the statement.</param>
      public Task(string taskName, Block body)
         : this(taskName)
      {
         Body = body;
      }

      /// <summary>Gets or sets the name of the task.</summary>
      /// <value>A string.</value>
      [PropertyUIDisplay("Task Name")]
      public string TaskName
      {
         get
         {
            return taskname;
         }
         set
         {
            // Rejects null, empty, non-identifier and keyword names before any state changes, so
            // an invalid value leaves the old name in place.
            if (!Utilities.IsValidIdentifier(value))
            {
               string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidIdentifier, value);
               throw new ArgumentException(message, nameof(value));
            }
            // PropertyChanged is raised only when the name actually changes; assigning the same
            // name again is silent.
            if (taskname != value)
            {
               taskname = value;
               OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TaskName"));
            }
         }
      }

      /// <summary>
      /// EndTask is emitted after the body so that the task's instruction stream always ends with
      /// an explicit task end.
      /// </summary>
      internal override void Compile(Compiler compiler)
      {
         compiler.PushChild(Index);
         Body.Compile(compiler);
         compiler.AddInstruction(Instruction.EndTask(string.Empty));
         compiler.PopChild();
      }
   }
}

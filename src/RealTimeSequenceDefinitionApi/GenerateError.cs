namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using NationalInstruments.VeriStand.Internal;

	/// <summary>
	/// Makes the target adapter generate a RealTimeException containing the specified error code and custom error message.
	/// </summary>
	public class GenerateError : Statement
	{
		/// <summary>
		/// Default values are code -1, an empty message and StopSequence.
		/// </summary>
		private int code;
		private ErrorAction action;
		private string message;
		
		/// <summary>
		/// Constructs a new GenerateError
		/// </summary>
		public GenerateError(int code, string message, ErrorAction action)
		{
			this.code = code;
			this.message = message;
			this.action = action;
			this.Uid = ResXKeys.GenerateError;
		}
		
		/// <summary>
		/// Constructs a new GenerateError
		/// </summary>
		public GenerateError()
			:this( -1, string.Empty, ErrorAction.StopSequence)
		{
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		public GenerateError(GenerateError node)
			: base(node)
		{
			action = node.action;
			message = node.message;
			code = node.code;
			// The Uid is set again because the base copy constructor is not shown to copy it.
			this.Uid = ResXKeys.GenerateError;
		}

		/// <summary>
		/// Gets/Sets the Error Code to use in the thrown exception
		/// </summary>
		[PropertyUIDisplayAttribute("GenerateError.ErrorCode")]
		[XmlAttribute("Code")]
		public int Code
		{
			get { return code; }
			set
			{
				code = value;
				OnPropertyChanged(this, new PropertyChangedEventArgs("Code"));
			}
		}

		/// <summary>
		/// Gets/Sets the custom error message
		/// </summary>
		[PropertyUIDisplayAttribute("GenerateError.ErrorMessage")]
		[XmlAttribute("Message"), DefaultValue(""), MultilineString]
		public string Message
		{
			get { return message; }
			set
			{
				message = value;
				OnPropertyChanged(this, new PropertyChangedEventArgs("Message"));
			}
		}

		/// <summary>
		/// Gets/Sets the ErrorAction
		/// </summary>
		[PropertyUIDisplayAttribute("GenerateError.Action")]
		[XmlAttribute("Action")]
		public ErrorAction Action
		{
			get { return action;}
			set
			{
				action = value;
				OnPropertyChanged(this, new PropertyChangedEventArgs("Action"));
			}
		}
		
		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="other">The Statement to compare with the current object.</param>
		/// <returns>
		/// true if the specified object is equal to the current object; otherwise, false.
		/// </returns>
		public override bool Equals(Statement other)
		{
			GenerateError ge = other as GenerateError;
			if (ge == null)
				return false;
			return this.code == ge.code && this.action == ge.action && this.message == ge.message;
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>
		/// true if the specified object  is equal to the current object; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			// Sends any object through the Statement overload, so non-Statements compare unequal.
			return this.Equals(obj as Statement);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="GenerateError"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// message must not be null here, or this throws.
			return this.code.GetHashCode() ^ this.action.GetHashCode() ^ this.message.GetHashCode();
		}

		/// <summary>
		/// Needs no variables: the code and the message id are instruction operands.
		/// </summary>
		internal override void AllocateData(Compiler compiler)
		{
			// no-op
		}

		internal override void Compile(Compiler compiler)
		{
			compiler.PushChild(Index);

			// The message goes into the compiler's message table, and the instruction refers to it
			// only by id.
			int msgId = compiler.AddMessage(message);
			compiler.AddInstruction(new Instruction(String.Empty, OpCode.seterror, this.code, msgId));
			// The error is set before the action, so a stop or abort ends the sequence with the
			// error already recorded. ContinueSequenceExecution records the error and carries on
			// with the next statement.
			switch (this.action)
			{
				case ErrorAction.StopSequence:
					compiler.AddInstruction(Instruction.Stop());
					break;
				case ErrorAction.AbortSequence:
					compiler.AddInstruction(Instruction.Abort());
					break;
				case ErrorAction.ContinueSequenceExecution:
					break;
				default:
					// Any new ErrorAction value must get a case here, or compiling a sequence that
					// uses it throws.
					throw new NotImplementedException((action.ToString()));
			}

			compiler.PopChild();
		}
	}
}

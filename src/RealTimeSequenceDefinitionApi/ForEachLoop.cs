namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
	using System;
	using NationalInstruments.VeriStand.Data;
	using NationalInstruments.VeriStand.Internal;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using System.Globalization;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;

	/// <summary>
	/// Executes the Statements in the Block body for each element in the Expression arrayExpression.
	/// </summary>
	public class ForEachLoop : AbstractLoop , IEquatable<ForEachLoop>
	{
		/// <summary>
		/// Child slot that holds the array expression; the base loop is expected to use the other
		/// slots, including the body.
		/// </summary>
		internal const int ARRAY_EXP_INDEX = 1;
		
		private string loopvariable;

		/// <summary>
		/// Constructs a new ForEachLoop
		/// </summary>
		public ForEachLoop()
			:base()
		{
			// Defaults are a placeholder loop variable and a placeholder array name, so a new node
			// can be compiled before the user edits it.
			loopvariable = "i";
			InsertAndLinkChild(ARRAY_EXP_INDEX, new Expression("ArrayName"));
			Uid = ResXKeys.ForEachLoop;
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="node"></param>
		public ForEachLoop(ForEachLoop node)
			:base(node)
		{
			// Assigns the field directly, so the copy skips identifier validation and raises no
			// change event; the child expression comes from the base copy.
			loopvariable = node.LoopVariable;
		}

		/// <summary>
		/// Constructs a new ForEachLoop
		/// </summary>
		/// <param name="loopVariable">Holds the currently active element of the arrayExpression</param>
		/// <param name="arrayExpression">Expression yielding an array</param>
		/// <param name="autoYield">sets automatic yielding of the ForEachLoopIteration</param>
		public ForEachLoop(string loopVariable, Expression arrayExpression, bool autoYield)
			:this()
		{
			// Goes through the property setters, so an invalid identifier throws ArgumentException
			// here and replaces the placeholder children set by the default constructor.
			this.LoopVariable = loopVariable;
			this.ArrayExpression = arrayExpression;
			this.AutoYield = autoYield;
		}

		/// <summary>
		/// Constructs a new ForEachLoop
		/// </summary>
		/// <param name="loopVariable">Holds the currently active element of the arrayExpression</param>
		/// <param name="arrayExpression">Expression yielding an array</param>
		/// <param name="autoYield">sets automatic yielding of the ForEachLoopIteration</param>
		/// <param name="body">The Block of statements executed in each iteration</param>
		public ForEachLoop(string loopVariable, Expression arrayExpression, bool autoYield, Block body)
			:this(loopVariable, arrayExpression, autoYield)
		{
			this.Body = body;
		}

		/// <summary>
		/// Holds the currently active element of the arrayExpression.
		/// </summary>
		[PropertyUIDisplayAttribute("Loop Variable")]
		public string LoopVariable
		{
			get { return loopvariable; }
			set
			{
				// The name is checked before the change test, so even re-setting the same invalid
				// name throws.
				if (!(Utilities.IsValidIdentifier(value)))
				{
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidIdentifier, value), "value");
				}
				// The change event fires only on a real change, so re-assigning the same name
				// raises nothing.
				if(loopvariable != value)
				{
					loopvariable = value;
					base.OnPropertyChanged(this, new PropertyChangedEventArgs("LoopVariable"));
				}
			}
		}
		
		/// <summary>
		/// Contains the postfix expression describing the desired arrayExpression.
		/// the expression is evaluated before the first iteration of the loop.
		/// </summary>
		[PropertyUIDisplayAttribute("Array Expression", DottedProperty="ExpressionString")]
		public Expression ArrayExpression
		{
			get
			{
				return (Expression)base.GetChild(ARRAY_EXP_INDEX);
			}
			set
			{
				base.SetChild(ARRAY_EXP_INDEX, value);
			}
		}
		
		internal override void AllocateData(Compiler compiler)
		{
			// Declares the loop variable with the element type of the array. A scalar or untyped
			// expression falls back to an I32 array, so the variable becomes I32; Compile reports
			// the scalar case separately.
			DataValueArray arr = ArrayExpression.GetDataType(compiler) as DataValueArray;
			if(arr == null)
				arr = new I32ValueArray();
			DataValue arrValue = DataValue.GetDataValueOfType(arr.ChildType);
			try
			{
				// Creation throws ArgumentException when the name already exists in the data
				// space. That is turned into a redeclaration event, so compilation goes on and
				// collects further errors.
				compiler.CreateVariable(arrValue.Type, LoopVariable, arrValue.Size, Compiler.FlagReference, arrValue);
			}
			catch(ArgumentException)
			{
				compiler.ReportEvent(CompilationEvent.VariableRedeclaration(this, LoopVariable));
			}
			// The loop variable is declared before the array expression and the body reserve
			// theirs, so their declaration order follows this one.
			ArrayExpression.AllocateData(compiler);
			base.AllocateData(compiler);
		}

		internal override void Compile(Compiler compiler)
		{
			compiler.PushChild(Index);

			// Boolean result of the per-iteration '<' test; the branch below reads it.
			long testVar = compiler.RequestTestVariable(); // used as result of '<' comparison
			DataSpaceIndexEntry exprInfo;
			long vecIndex = ArrayExpression.CompileExpression(compiler, String.Empty, out exprInfo);
			// The array flag on the expression entry is what this code treats as "is an array".
			// Without it a scalar-array event is reported, but code is still emitted.
			if((exprInfo.flags & Compiler.FlagArray) == 0L)
				compiler.ReportEvent(CompilationEvent.ScalarArrayExpression(this));
			long loopVar = compiler.RequestExistingVariable(LoopVariable);
			DataValue zeroConst = new I64Value(0);
			string name;
			// Both temporaries are I64 and start at zero. indexVar is used as the running element
			// index and sizeVar receives the array size.
			long indexVar = compiler.RequestTempVariable(out name, zeroConst.Type, zeroConst.Size, 0L, zeroConst);
			long sizeVar = compiler.RequestTempVariable(out name, zeroConst.Type, zeroConst.Size, 0L, zeroConst);

			// The array size is read once, before the first test, so the iteration count is fixed
			// when the loop starts.
			compiler.AddInstruction(new Instruction(String.Empty, OpCode.arraysize, (int)sizeVar, (int)vecIndex));
			DataValue idxValue = new I64Value(0);
			long zeroVar = compiler.RequestTempVariable(out name, idxValue.Type, idxValue.Size, 0L, idxValue);
			// Resets the running index to zero from a zero temporary. This is emitted as an
			// instruction rather than left to the initial value, so the index is reset each time
			// execution reaches the loop.
			compiler.AddInstruction(Instruction.Assign(String.Empty, (int)indexVar, (int)zeroVar));
			// Loop test: index < size. The address is kept as the back-branch target, so an empty
			// array skips the body entirely. For example, with size 3 the body runs for index 0, 1
			// and 2.
			long loopTestAddress = compiler.AddInstruction(new Instruction(String.Empty, OpCode.lt, (int)testVar, (int)indexVar, (int)sizeVar));

			// The target is unknown until the body is emitted, so -1 is used here and patched
			// below. The instruction object must stay the one added to the compiler for that patch
			// to take effect.
			Instruction branch = Instruction.BranchIfNot(String.Empty, -1, (int)testVar);
			compiler.AddInstruction(branch);

			// compile array index to loop variable assignment
			compiler.AddInstruction(new Instruction(string.Empty, OpCode.arrayidx, (int)loopVar, (int)vecIndex, (int)indexVar));

			// Emits the body between the element load and the increment, so the loop variable
			// holds the current element throughout the body.
			base.Compile(compiler);

			// Increment and back-branch come after the body. Anything emitted between them and the
			// patch below would change where the exit lands.
			compiler.AddInstruction(new Instruction(String.Empty, OpCode.inc, (int)indexVar));
			compiler.AddInstruction(Instruction.Branch(String.Empty, (int)loopTestAddress));

			// set the address for the early out to the address after the loop
			branch.operand1 = (uint)compiler.InstructionCount;

			// Must pair with the PushChild above, or the compiler's child path stays off by one
			// for the following statements.
			compiler.PopChild();
		}

		/// <summary>
		/// Determines whether the    specified <see cref="ForEachLoop"/> is equal to the current <see cref="ForEachLoop"/>.
		/// </summary>
		/// <param name="other">The <see cref="ForEachLoop"/> to compare with the current <see cref="ForEachLoop"/>.</param>
		/// <returns>
		/// true if the specified <see cref="ForEachLoop"/> is equal to the current <see cref="ForEachLoop"/>; otherwise, false.
		/// </returns>
		public bool Equals(ForEachLoop other)
		{
			if (other == null)
			{
				return false;
			}
			// ArrayExpression and Body are dereferenced without null checks, so both must be set
			// before comparing.
			return
				this.ArrayExpression.Equals(other.ArrayExpression) &&
				this.AutoYield.Equals(other.AutoYield) &&
				this.Body.Equals(other.Body) &&
				this.LoopVariable.Equals(other.LoopVariable);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="ForEachLoop"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Uses the same four members as Equals, so equal loops hash equally.
			return new { a = this.ArrayExpression, b = this.AutoYield, c = this.Body, d = this.LoopVariable }.GetHashCode();
		}

		/// <inheritdoc/>
		public override bool Equals(Statement other)
		{
			ForEachLoop l = other as ForEachLoop;
			if (l == null)
				return false;
			return Equals(l);
		}

	}
}

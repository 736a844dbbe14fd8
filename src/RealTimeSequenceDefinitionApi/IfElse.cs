namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
	using System;
	using NationalInstruments.VeriStand.Data;
	using NationalInstruments.VeriStand.Internal;
	using System.Xml.Serialization;

	/// <summary>
	/// Executes the Block ifTrue when the Statement testExpression equals true, and the block ifFalse when testExpression equals false.
	/// </summary>
	public class IfElse : Statement , IEquatable<IfElse>
	{
		/// <summary>
		/// Fixed child slots: test expression, then the true block, then the false block.
		/// </summary>
		internal const int TEST_EXP_INDEX = 0;
		internal const int IF_TRUE_INDEX = 1;
		internal const int IF_FALSE_INDEX = 2;

		/// <summary>
		/// Constructs a new IfElse
		/// </summary>
		public IfElse()
			:base()
		{
			// Defaults to a true test with two empty blocks, so the node compiles as a no-op.
			InsertAndLinkChild(TEST_EXP_INDEX, new Expression("true"));
			InsertAndLinkChild(IF_TRUE_INDEX, new Block());
			InsertAndLinkChild(IF_FALSE_INDEX, new Block());
			this.Uid = ResXKeys.IfElse;
		}
		
		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="node"></param>
		public   IfElse(IfElse node)
			:base(node)
		{
		}

		/// <summary>
		/// Constructs a new IfElse.
		/// </summary>
		/// <param name="testExpression">Expression to base the branch decision on.</param>
		public IfElse(Expression testExpression)
			:this()
		{
			this.TestExpression = testExpression;
		}

		/// <summary>
		/// Constructs a new IfElse.
		/// </summary>
		/// <param name="testExpression">Expression to base the branch decision on.</param>
		/// <param name="ifTrue">Block to execute if testExpression equals true.</param>
		/// <param name="ifFalse">Block to execute if testExpression equals false.</param>
		public IfElse(Expression testExpression, Block ifTrue, Block ifFalse)
			:this(testExpression)
		{
			this.IfTrue = ifTrue;
			this.IfFalse = ifFalse;
		}

		/// <summary>
		/// Expression to base the branch decision on.
		/// </summary>
		[PropertyUIDisplay("Test Expression", DottedProperty = "ExpressionString")]
		public Expression TestExpression
		{
			get
			{
				return (Expression)base.GetChild(TEST_EXP_INDEX);
			}
			set
			{
				base.SetChild(TEST_EXP_INDEX, value);
			}
		}

		/// <summary>
		/// Block to execute if testExpression equals true.
		/// </summary>
		public Block IfTrue
		{
			get
			{
				return (Block)base.GetChild(IF_TRUE_INDEX);
			}
			set
			{
				base.SetChild(IF_TRUE_INDEX, value);
			}
		}

		/// <summary>
		/// Block to execute if testExpression equals false.
		/// </summary>
		public Block IfFalse
		{
			get
			{
				return (Block)base.GetChild(IF_FALSE_INDEX);
			}
			set
			{
				base.SetChild(IF_FALSE_INDEX, value);
			}
		}
		
		internal override void AllocateData(Compiler compiler)
		{
			// The test variable is reserved during allocation, before the test expression
			// allocates.
			compiler.RequestTestVariable();
			TestExpression.AllocateData(compiler);
			IfTrue.AllocateData(compiler);
			IfFalse.AllocateData(compiler);
		}

		internal override void Compile(Compiler compiler)
		{
			compiler.PushChild(Index);

			DataSpaceIndexEntry Information;
			long testVar = TestExpression.CompileExpression(compiler, Compiler.TestVariableName, out Information);
			// The test must be a scalar Boolean; an array result, marked by the array flag, is
			// reported as an invalid type.
			if (Information.type != DataType.Boolean || (Information.flags & Compiler.FlagArray) != 0L)
				compiler.ReportEvent(CompilationEvent.InvalidTestExpressionType(this,TestExpression));

			Instruction branchFalseStatement = Instruction.BranchIfNot(String.Empty, -1, (int)testVar);
			// With an empty true block the skip branch is not emitted. Its target is still
			// patched, but it never runs.
			if (IfTrue.Statements.Length != 0)
			{
				compiler.AddInstruction(branchFalseStatement);
			}
			
			IfTrue.Compile(compiler);
			Instruction branchPostElseStatement;
			// When the true block is empty, the only jump needed skips the false block if the test
			// holds. Otherwise it is an unconditional jump at the end of the true block.
			if (IfTrue.Statements.Length == 0)
			{
				branchPostElseStatement = Instruction.BranchIf(string.Empty, -1, (int)testVar);
			}
			else
			{
				branchPostElseStatement = Instruction.Branch(String.Empty, -1);
			}
			
			// With an empty false block there is nothing to jump over, so the post-else branch is
			// left out.
			if (IfFalse.Statements.Length != 0)
			{
				compiler.AddInstruction(branchPostElseStatement);
			}
			
			// set jump address for the false case
			branchFalseStatement.operand1 = (uint)compiler.InstructionCount;
			
			IfFalse.Compile(compiler);
			
			// set jump address after else.
			branchPostElseStatement.operand1 = (uint)compiler.InstructionCount;	//new address after else

			compiler.PopChild();
		}

		/// <summary>
		/// Always reports true and allows no child insertion, so the three fixed slots keep their
		/// layout.
		/// </summary>
		internal override bool CheckRemoveProtection(int Index)
		{
			// doesn't contain values directly
			return true;
		}

		internal override bool IsChildTypeInsertableAt(int index, Type type)
		{
			// doesn't contain values directly
			return false;
		}

		/// <summary>
		/// Determines whether the specified <see cref="IfElse"/> is equal to the current <see cref="IfElse"/>.
		/// </summary>
		/// <param name="other">The <see cref="IfElse"/> to compare with the current <see cref="IfElse"/>.</param>
		/// <returns>
		/// true if the specified <see cref="IfElse"/> is equal to the current <see cref="IfElse"/>; otherwise, false.
		/// </returns>
		public bool Equals(IfElse other)
		{
			if(other == null)
			{
				return false;
			}
			// The test and both blocks are dereferenced without null checks.
			return this.TestExpression.Equals(other.TestExpression) && this.IfTrue.Equals(other.IfTrue) && this.IfFalse.Equals(other.IfFalse);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="IfElse"/>.
		/// </returns>
		public override int GetHashCode()
		{
			return new { a = this.TestExpression, b = this.IfTrue, c = this.IfFalse }.GetHashCode();
		}

		/// <inheritdoc/>
		public override bool Equals(Statement other)
		{
			IfElse i = other as IfElse;
			if (i == null)
				return false;
			return this.Equals(i);
		}
	}
}

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
	using NationalInstruments.VeriStand.Data;
	using NationalInstruments.VeriStand.Internal;
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Xml.Serialization;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;

	/// <summary>
	/// Performs For loops.
	/// </summary>
	public class ForLoop : AbstractLoop, IEquatable<ForLoop>
	{
		/// <summary>
		/// Defaults give a compilable loop named i that runs ten times.
		/// </summary>
		internal const string DEFAULT_LOOP_VARIABLE = "i";
		internal const string DEFAULT_ITERATIONS = "10";
		/// <summary>
		/// Child slot that holds the iteration-count expression.
		/// </summary>
		internal const int ITERATIONS_INDEX = 1;
		
		private string loopVariable;

		/// <summary>
		/// Constructs a new ForLoop
		/// </summary>
		public ForLoop()
			:base()
		{
			loopVariable = DEFAULT_LOOP_VARIABLE;
			InsertAndLinkChild(ITERATIONS_INDEX, new Expression(DEFAULT_ITERATIONS));
			Uid = ResXKeys.ForLoop;
		}
		
		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="node"></param>
		public ForLoop(ForLoop node)
			:base(node)
		{
			// Assigns the field directly, so the copy skips validation and change notification;
			// the iterations child comes from the base copy.
			loopVariable = node.LoopVariable;
		}
		
		/// <summary>
		/// Constructs a new ForLoop with the loop variable set to loopVariable and the iteration expression Set to iterations
		/// </summary>
		/// <param name="loopVariable">The name of the Loop Variable</param>
		/// <param name="iterations">An expression that defines the number of iterations</param>
		/// <param name="autoYield">determines whether or not to yield after each iteation</param>
		public ForLoop(string loopVariable, Expression iterations, bool autoYield)
			:this()
		{
			// Goes through the setters, so an invalid identifier throws ArgumentException.
			this.LoopVariable = loopVariable;
			this.Iterations = iterations;
			this.AutoYield = autoYield;
		}
		
		/// <summary>
		/// Constructs a new ForLoop with the loop variable set to loopVariable and the iteration expression Set to iterations
		/// </summary>
		/// <param name="loopVariable">The name of the Loop Variable</param>
		/// <param name="iterations">An expression that defines the number of iterations</param>
		/// <param name="autoYield">determines whether or not to yield after each iteation</param>
		/// <param name="body">the Block of statements that is executed in each iteration</param>
		public ForLoop(string loopVariable, Expression iterations, bool autoYield, Block body)
			:this(loopVariable, iterations, autoYield)
		{
			this.Body = body;
		}

		/// <summary>
		/// Variable containing the index of the iteration.
		/// </summary>
		[PropertyUIDisplayAttribute("ForLoop.LoopVariable")]
		public string LoopVariable
		{
			get { return loopVariable; }
			set
			{
				// The name is validated before the equality check, so even an unchanged invalid
				// name throws.
				if (!(Utilities.IsValidIdentifier(value)))
				{
					throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidIdentifier, value), "value");
				}
				if(loopVariable != value)
				{
					loopVariable = value;
					base.OnPropertyChanged(this, new PropertyChangedEventArgs("LoopVariable"));
				}
			}
		}

		/// <summary>
		/// Expression defining the number of iterations.
		/// </summary>
		[PropertyUIDisplayAttribute("ForLoop.Iterations", DottedProperty="ExpressionString")]
		public Expression Iterations
		{
			get { return (Expression)base.GetChild(ITERATIONS_INDEX); }
			set { base.SetChild(ITERATIONS_INDEX, value); }
		}

		internal override void AllocateData(Compiler compiler)
		{
			// The loop counter is always I64, whatever type the iterations expression has.
			DataValue loopVariableValue = new I64Value(0);
			try
			{
				// A duplicate name becomes a redeclaration event instead of aborting compilation.
				compiler.CreateVariable(loopVariableValue.Type, LoopVariable, loopVariableValue.Size, 0L, loopVariableValue);
			}
			catch(ArgumentException)
			{
				compiler.ReportEvent(CompilationEvent.VariableRedeclaration(this, LoopVariable));
			}
			// The loop variable is declared before the iterations expression and the body, so it
			// is created ahead of their variables.
			Iterations.AllocateData(compiler);
			base.AllocateData(compiler);
		}

		internal override void Compile(Compiler compiler)
		{
			compiler.PushChild(Index);

			long iterationVariable = compiler.RequestExistingVariable(this.LoopVariable);

			string name;
			DataValue zeroConst = new I64Value(0); 
			// The counter is reset to zero by an instruction at loop entry, not only through its
			// initial value, so re-entering the loop starts again from zero.
			long zeroVar = compiler.RequestTempVariable(out name, zeroConst.Type, zeroConst.Size, 0L, zeroConst);
			compiler.AddInstruction(Instruction.Assign(string.Empty, (int)iterationVariable, (int)zeroVar));

			long testVar = compiler.RequestTestVariable(); // used as result of '<' comparison
			DataValue iterationValue = Iterations.GetDataType(compiler);
			// Only 32- and 64-bit integer counts are accepted. Any other type is reported, but
			// code is still emitted.
			if(iterationValue.Type != DataType.Int64 && iterationValue.Type != DataType.UInt64 && iterationValue.Type != DataType.Int32 && iterationValue.Type != DataType.UInt32)
			{
				compiler.ReportEvent(CompilationEvent.NonIntegralIterationsExpression(this));
			}
			// The count expression is emitted once, before the test, so it is evaluated once per
			// loop entry and not once per iteration.
			long iterationsVariable = Iterations.CompileExpression(compiler, String.Empty);

			// Loop test: counter < count. A count of zero or a negative count skips the body; a
			// count of 10 runs it with counter values 0 through 9.
			long loopTestAddress = compiler.AddInstruction(new Instruction(String.Empty, OpCode.lt, (int)testVar, (int)iterationVariable, (int)iterationsVariable));

			// The exit target is unknown here, so -1 is used and patched after the body is
			// emitted.
			Instruction branchToEndOfLoop = Instruction.BranchIfNot(String.Empty, -1, (int)testVar);
			compiler.AddInstruction(branchToEndOfLoop);

			base.Compile(compiler);

			// The counter is incremented after the body, so the body sees the value for the
			// current iteration.
			compiler.AddInstruction(new Instruction(String.Empty, OpCode.inc, (int)iterationVariable));
			compiler.AddInstruction(Instruction.Branch(String.Empty, (int)loopTestAddress));

			// set the address for the early out to the address after the loop
			branchToEndOfLoop.operand1 = (uint)compiler.InstructionCount;

			// Must pair with the PushChild at the start.
			compiler.PopChild();
		}

		/// <summary>
		/// Determines whether the specified <see cref="ForLoop"/> is equal to the current <see cref="ForLoop"/>.
		/// </summary>
		/// <param name="other">The <see cref="ForLoop"/> to compare with the current <see cref="ForLoop"/>.</param>
		/// <returns>
		/// true if the specified <see cref="ForLoop"/> is equal to the current <see cref="ForLoop"/>; otherwise, false.
		/// </returns>
		public bool Equals(ForLoop other)
		{
			if (other == null)
			{
				return false;
			}
			// Body and Iterations are dereferenced without null checks.
			return this.AutoYield.Equals(other.AutoYield)
				&& this.Body.Equals(other.Body) && this.Iterations.Equals(other.Iterations) && this.LoopVariable.Equals(other.LoopVariable);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="ForLoop"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Uses the same members as Equals, so equal loops hash equally.
			return new { a = this.AutoYield, b = this.Body, c = this.Iterations, d = this.LoopVariable}.GetHashCode();
		}

		/// <inheritdoc/>
		public override bool Equals(Statement other)
		{
			ForLoop l = other as ForLoop;
			if (l == null)
				return false;
			return Equals(l);
		}

	}
}

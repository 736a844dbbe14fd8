using System;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// A class describing a while loop.  The loop repeatedly executes its body until its condition is no longer met.
    /// </summary>
    public class WhileLoop
        : AbstractLoop, IEquatable<WhileLoop>
    {
        internal const int LOOP_TEST_INDEX = 1;

        public WhileLoop()
            : base()
        {
            // The default test is the constant "false", so a loop built with this constructor
            // never runs its body until a real condition is assigned.
            InsertAndLinkChild(LOOP_TEST_INDEX, new Expression("false"));
            Uid = Internal.ResXKeys.WhileLoop;
        }

        /// <summary>
        /// Constructs an identical copy of this object
        /// </summary>
        public WhileLoop(WhileLoop node)
            : base(node)
        {
        }


        /// <summary>
        /// Constructs a new WhileLoop with a specified expression and a specified automatic yield setting.
        /// </summary>
        public WhileLoop(Expression loopTest, bool autoYield)
            : this()
        {
            LoopTest = loopTest;
            AutoYield = autoYield;
        }
        /// <summary>
        /// Constructs a new WhileLoop with a specified expression, a specified automatic yield setting, and a specified body.
        /// </summary>
        public WhileLoop(Expression loopTest, bool autoYield, Block body)
            : this(loopTest, autoYield)
        {
            Body = body;
        }

        /// <summary>
        /// Describes the conditions for which the loop should continue to execute.
        /// </summary>
        [PropertyUIDisplay("Condition", DottedProperty = "ExpressionString")]
        public Expression LoopTest
        {
            get
            {
                return (Expression)this.GetChild(LOOP_TEST_INDEX);
            }
            set
            {
                this.SetChild(LOOP_TEST_INDEX, value);
            }
        }

        internal override void AllocateData(Compiler compiler)
        {
            // The test's data is allocated before the body's data, which the base class allocates.
            LoopTest.AllocateData(compiler);
            base.AllocateData(compiler);
        }

        internal override void Compile(Compiler compiler)
        {
            // Push index
            compiler.PushChild(this.Index);

            // Loop condition is evaluated here
            long loopTestIndex = compiler.InstructionCount;

            // Compile the loop test expression
            DataSpaceIndexEntry entry;
            // The back branch at the end targets the instruction count taken just before this
            // expression, so every iteration re-evaluates the whole test.
            long testIndex = LoopTest.CompileExpression(compiler, Compiler.TestVariableName, out entry);
            // The test must compile to a Boolean, and an entry with the array flag set is also
            // rejected. Either case is reported as a compilation event, but code generation still
            // continues.
            if (entry.type != Data.DataType.Boolean || (entry.flags & Compiler.FlagArray) != 0) {
                compiler.ReportEvent(CompilationEvent.InvalidTestExpressionType(this, LoopTest));
            }

            // If expression evaluates to false, jump to end of loop body
            Instruction loopTestJump = Instruction.BranchIfNot(String.Empty, -1, (int)testIndex) ;
            // The jump is added with target -1 before the body exists. Its operand1 is patched
            // after the back branch, so a false test lands on the first instruction after the
            // loop.
            compiler.AddInstruction(loopTestJump);

            // Generate main loop body code
            base.Compile(compiler);

            // Jump back to check loop condition
            compiler.AddInstruction(Instruction.Branch(String.Empty, (Int32)loopTestIndex));

            // Return address for Loop Test failure target
            loopTestJump.operand1 = (uint)compiler.InstructionCount;

            // Pop index
            compiler.PopChild();
        }

        #region IEquatable<WhileLoop> Members

        public bool Equals(WhileLoop other)
        {
            if (other == null)
            {
                return false;
            }

            // Check the interesting things.
            return this.AutoYield.Equals(other.AutoYield)
                && this.Body.Equals(other.Body)
                && this.LoopTest.Equals(other.LoopTest);
        }

        public override int GetHashCode()
        {
            // The hash uses the same three members that Equals compares, so loops that compare
            // equal also hash alike.
            return new { AutoYield, Body, LoopTest }.GetHashCode();
        }

        public override bool Equals(Statement other)
        {
            WhileLoop whileLoop = other as WhileLoop;
            if (whileLoop == null)
            {
                return false;
            }
            return Equals(whileLoop);
        }

        #endregion
    }
}

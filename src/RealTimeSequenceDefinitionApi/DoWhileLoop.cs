/*
 * A do-while statement for the real-time sequence compiler, with its loop test held as a child
 * node. Data for the test is allocated before the base class allocates its own. Compilation emits
 * the body first, then the test into a result variable, then a conditional branch back to the
 * body's first instruction. A test that is not a Boolean scalar is reported as a compilation event
 * rather than thrown, and compilation goes on. Equality covers the auto-yield flag, the body and
 * the test.
 */
using System;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// A loop that runs its body once and then again as long as its condition holds.
    /// </summary>
    public class DoWhileLoop
        : AbstractLoop, IEquatable<DoWhileLoop>
    {
        /// <summary>
        /// The loop test is stored at child index 1.
        /// </summary>
        internal const int LOOP_TEST_INDEX = 1;

        public DoWhileLoop()
            : base()
        {
            // A new loop's test is "false", so its body runs exactly once.
            InsertAndLinkChild(LOOP_TEST_INDEX, new Expression("false"));
            Uid = Internal.ResXKeys.DoWhileLoop;
        }

        public DoWhileLoop(DoWhileLoop node)
            : base(node)
        {
        }

        public DoWhileLoop(Expression loopTest, bool autoYield)
            : this()
        {
            // Replaces the default "false" test that this() inserted.
            LoopTest = loopTest;
            AutoYield = autoYield;
        }

        public DoWhileLoop(Expression loopTest, bool autoYield, Block body)
            : this(loopTest, autoYield)
        {
            Body = body;
        }

        [PropertyUIDisplay("Condition", DottedProperty = "ExpressionString")]
        public Expression LoopTest
        {
            get { return (Expression)this.GetChild(LOOP_TEST_INDEX); }
            set { this.SetChild(LOOP_TEST_INDEX, value); }
        }

        internal override void AllocateData(Compiler compiler)
        {
            LoopTest.AllocateData(compiler);
            base.AllocateData(compiler);
        }

        internal override void Compile(Compiler compiler)
        {
            // The matching PopChild is at the end of this method, so the two calls bracket all the
            // code emitted for this loop.
            compiler.PushChild(this.Index);

            // The instruction count read before the body is emitted is the index of the body's
            // first instruction, which is the branch target.
            long bodyIndex = compiler.InstructionCount;
            base.Compile(compiler);

            DataSpaceIndexEntry entry;
            // The test is compiled after the body, so it runs after each pass and not before the
            // first one.
            long testIndex = LoopTest.CompileExpression(compiler, Compiler.TestVariableName, out entry);
            if (entry.type != Data.DataType.Boolean || (entry.flags & DataSpaceIndexEntry.IS_ARRAY) != 0)
            {
                // The error is only recorded; the branch below is still emitted.
                compiler.ReportEvent(CompilationEvent.InvalidTestExpressionType(this, LoopTest));
            }

            // While the test holds, run the body again.
            compiler.AddInstruction(Instruction.BranchIf(String.Empty, (int)bodyIndex, (int)testIndex));

            compiler.PopChild();
        }

        public bool Equals(DoWhileLoop other)
        {
            return other != null
                && this.AutoYield.Equals(other.AutoYield)
                && this.Body.Equals(other.Body)
                && this.LoopTest.Equals(other.LoopTest);
        }

        public override int GetHashCode()
        {
            // The anonymous type combines the hashes of the same three members that Equals
            // compares.
            return new { AutoYield, Body, LoopTest }.GetHashCode();
        }

        public override bool Equals(Statement other)
        {
            return Equals(other as DoWhileLoop);
        }
    }
}

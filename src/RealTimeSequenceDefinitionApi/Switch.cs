using System;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
   /// <summary>Represents a switch statement.</summary>
   public class Switch : Statement, IEquatable<Switch>
   {
      /// <summary>
      /// Child slot layout shared by the constructor, the property accessors and Compile; the three
      /// indices must stay distinct and match the insertion order.
      /// </summary>
      internal const int TEST_EXP_INDEX = 0;
      internal const int CASES_INDEX = 1;
      internal const int DEFAULT_CASE_INDEX = 2;

      /// <summary>Initializes a new instance of the Switch class.</summary>
      /// <remarks>The "0" expression, an empty Cases node, and an empty DefaultCase node 
      /// are automatically created and linked as children.</remarks>
      public Switch()
      {
         // The children are inserted in slot order 0, 1, 2 so that every index is filled before
         // any property accessor reads it.
         InsertAndLinkChild(TEST_EXP_INDEX, new Expression("0"));
         InsertAndLinkChild(CASES_INDEX, new Cases());
         InsertAndLinkChild(DEFAULT_CASE_INDEX, new DefaultCase());
         Uid = ResXKeys.Switch;
      }

      /// <summary>Initializes a new instance of a Switch class.</summary>
      /// <param name="node">A Switch object.</param>
      public Switch(Switch node)
         : base(node)
      {
      }

      /// <summary>Initializes a new instance of a Switch class.</summary>
      /// <param name="testExpression">An Expression object.</param>
      public Switch(Expression testExpression)
         : this()
      {
         // This replaces the placeholder "0" expression that the parameterless constructor
         // created, rather than adding a second child.
         TestExpression = testExpression;
      }

      /// <summary>Initializes a new instance of a Switch class.</summary>
      /// <param name="testExpression">An Expression object.</param>
      /// <param name="cases">A Cases object.</param>
      /// <param name="defaultCase">A DefaultCase object.</param>
      public Switch(Expression testExpression, Cases cases, DefaultCase defaultCase)
         : this(testExpression)
      {
         Cases = cases;
         Default = defaultCase;
      }

      /// <summary>Gets or sets the switch's test expression.</summary>
      /// <value>An Expression object.</value>
      [PropertyUIDisplay("Test Expression", DottedProperty = "ExpressionString")]
      public Expression TestExpression
      {
         get
         {
            return (Expression)GetChild(TEST_EXP_INDEX);
         }
         set
         {
            SetChild(TEST_EXP_INDEX, value);
         }
      }

      /// <summary>Gets or sets the switch's Cases node.</summary>
      /// <value>A Cases object.</value>
      public Cases Cases
      {
         get
         {
            return (Cases)GetChild(CASES_INDEX);
         }
         set
         {
            SetChild(CASES_INDEX, value);
         }
      }

      /// <summary>Gets or sets the switch's DefaultCase node.</summary>
      /// <value>A DefaultCase object.</value>
      public DefaultCase Default
      {
         get
         {
            // Unlike the other accessors, this reads Children directly rather than going through
            // GetChild.
            return (DefaultCase)Children[DEFAULT_CASE_INDEX];
         }
         set
         {
            SetChild(DEFAULT_CASE_INDEX, value);
         }
      }

      /// <summary>
      /// Reserves the scratch test variable before the children allocate theirs, so Compile can
      /// request the same slot again.
      /// </summary>
      internal override void AllocateData(Compiler compiler)
      {
         compiler.RequestTestVariable();
         TestExpression.AllocateData(compiler);
         Cases.AllocateData(compiler);
         Default.AllocateData(compiler);
      }

      /// <summary>
      /// Emits a chain of equality tests: for each case, compare, skip the case body when the
      /// values are unequal, and otherwise jump past the default once the body has run.
      /// </summary>
      internal override void Compile(Compiler compiler)
      {
         compiler.PushChild(Index);
         // This holds the result of each eq instruction, and BranchIfNot then tests it.
         long testVariable = compiler.RequestTestVariable();
         DataSpaceIndexEntry testResultEntry;
         long testExpressionValueIndex = TestExpression.CompileExpression(compiler, string.Empty, out testResultEntry);
         // Array or void test expressions are reported but compilation continues, so a single pass
         // can collect several events.
         if ((testResultEntry.flags & (int)IndexEntryFlags.ARRAY) != 0)
         {
            compiler.ReportEvent(CompilationEvent.NonScalarSwitchExpression(this));
         }
         if ((TypeCodes)testResultEntry.type == TypeCodes.VoidTypeNum)
         {
            compiler.ReportEvent(CompilationEvent.VoidSwitchExpression(this));
         }
         // Forward jumps at the end of each case body; their targets are unknown until the default
         // case has been emitted.
         var caseBranches = new System.Collections.Generic.List<Instruction>();
         compiler.PushChild(Cases.Index);
         foreach (var caseObj in Cases.CaseList)
         {
            DataSpaceIndexEntry caseIndexEntry;
            var caseExprValue = caseObj.CaseValue.CompileExpression(compiler, string.Empty, out caseIndexEntry);
            // A case with an array or void value is reported and emits no code, so it never
            // matches at run time.
            if ((caseIndexEntry.flags & (int)IndexEntryFlags.ARRAY) != 0)
            {
               compiler.ReportEvent(CompilationEvent.NonScalarCaseValue(caseObj));
            }
            else if ((TypeCodes)caseIndexEntry.type == TypeCodes.VoidTypeNum)
            {
               compiler.ReportEvent(CompilationEvent.VoidCaseValue(caseObj));
            }
            else
            {
               compiler.AddInstruction(new Instruction(string.Empty, OpCode.eq, (int)testVariable, (int)testExpressionValueIndex, (int)caseExprValue));
               // The -1 target is a placeholder that is patched once this case's body has been
               // emitted.
               Instruction branchIfNot = Instruction.BranchIfNot(string.Empty, -1, (int)testVariable);
               compiler.AddInstruction(branchIfNot);
               caseObj.Compile(compiler);
               Instruction branch = Instruction.Branch(string.Empty, -1);
               compiler.AddInstruction(branch);
               caseBranches.Add(branch);
               // The target is the next instruction after this case's trailing branch, so a failed
               // test falls through to the next case or to the default.
               branchIfNot.operand1 = (uint)compiler.InstructionCount;
            }
         }
         compiler.PopChild();
         // The default case is compiled after every case, so it runs only when no case value
         // matched.
         Default.Compile(compiler);
         foreach (Instruction i in caseBranches)
         {
            // Every matched case jumps to the first instruction after the default body. For
            // example, with two cases and a default ending at instruction 20, both branches get
            // operand 20.
            i.operand1 = (uint)compiler.InstructionCount;
         }
         compiler.PopChild();
      }

      /// <summary>
      /// Returns true for every child index and ignores its argument.
      /// </summary>
      internal override bool CheckRemoveProtection(int Index)
      {
         return true;
      }

      /// <summary>
      /// Returns false for every index and type, so no child can be inserted beyond the three fixed
      /// slots.
      /// </summary>
      internal override bool IsChildTypeInsertableAt(int index, Type type)
      {
         return false;
      }

      /// <summary>Determines whether two Switch objects have the same value.</summary>
      /// <param name="other">A Switch object.</param>
      /// <returns>true if the value of the other parameter is the same as this instance; otherwise, false. If other is null, the method returns false.</returns>
      public bool Equals(Switch other)
      {
         if (other == null)
         {
            return false;
         }
         // Compares the structure of the three children only; no other members of the node take
         // part.
         return Cases.Equals(other.Cases) && Default.Equals(other.Default) && TestExpression.Equals(other.TestExpression);
      }

      /// <summary>Returns the hash code for this instance.</summary>
      /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
      public override int GetHashCode()
      {
         // The hash is built from the same three children that Equals compares, so equal switches
         // hash equally.
         return new { Cases, Default, TestExpression }.GetHashCode();
      }

      /// <summary>Determines whether two Switch objects have the same value.</summary>
      /// <param name="other">A Switch object.</param>
      /// <returns>true if the other parameter is a Switch with the same value as this instance; otherwise, false.</returns>
      public override bool Equals(Statement other)
      {
         Switch otherSwitch = other as Switch;
         if (otherSwitch == null)
         {
            return false;
         }
         return Equals(otherSwitch);
      }
   }
}

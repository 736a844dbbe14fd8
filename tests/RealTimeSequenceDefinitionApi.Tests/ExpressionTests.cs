/*
 * Tests the expression parser: the operand trees it builds, how it reports text it cannot parse,
 * the token kinds it predicts, keyword and identifier rules, and how operand texts and edits keep
 * their place across lines. Parse asserts a valid parse, and Tree renders a whole expression as
 * one compact string so a single assertion checks the tree.
 */
using System.Linq;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using Xunit;

namespace RealTimeSequenceDefinitionApi.Tests
{
    public class ExpressionTests
    {
        private static Expression Parse(string text)
        {
            bool valid;
            string errors;
            var expression = new Expression(text, out valid, out errors);
            Assert.True(valid, errors);
            Assert.True(expression.IsValid);
            return expression;
        }

        private static string Tree(Expression e)
        {
            // Literals print as type and value, identifiers and subsequence calls by name,
            // everything else by operator; for example x = 1 prints as Assign(x,I32:1).
            string head = e.Operation == Operator.Literal ? e.LiteralValue.Type + ":" + e.LiteralValue
                        : e.Operation == Operator.Identifier ? e.Identifier
                        : e.Operation == Operator.SubsequenceCall ? "call " + e.Identifier
                        : e.Operation.ToString();
            return e.Operands.Length == 0 ? head : head + "(" + string.Join(",", e.Operands.Select(Tree)) + ")";
        }

        [Fact]
        public void ExpressionsBuildTheirOperandTrees()
        {
            Assert.Equal("Assign(x,Add(I32:1,Multiply(I32:2,I32:3)))", Tree(Parse("x = 1 + 2 * 3")));
            var e = Parse("y += -a[i + 1] ? max(0x10, 0b101) : pi");
            // 0x10 and 0b101 become I32:16 and I32:5, and pi becomes a DBL literal; max prints
            // without the call prefix, so it is not taken as a subsequence call.
            Assert.Equal("AddAssign(y,Conditional(Negate(ArrayIndex(a,Add(i,I32:1))),max(I32:16,I32:5),DBL:3.14159265358979))", Tree(e));
            // ExpressionString keeps each operand's source text, spacing included, rather than a
            // reprinted form.
            Assert.Equal("-a[i + 1] ? max(0x10, 0b101) : pi", e.Operands[1].ExpressionString);
            Assert.Equal("max(0x10, 0b101)", e.Operands[1].Operands[1].ExpressionString);
            Assert.Equal("LogicalAnd(Boolean:True,call Sub(x,DBL:2.5))", Tree(Parse("true && Sub(x, 2.5)")));
        }
    
        [Fact]
        public void InvalidTextIsReportedWithoutAnException()
        {
            // Each text fails in a different place: no right operand, a binary prefix with no
            // digits, an unknown character, an exponent with no digits, and an unclosed
            // parenthesis.
            foreach (string text in new[] { "1 +", "x + 0b", "a $ b", "1e", "(0b" })
            {
                bool valid;
                string errors;
                var expression = new Expression(text, out valid, out errors);
                Assert.False(valid, text);
                Assert.False(expression.IsValid);
                Assert.False(string.IsNullOrEmpty(expression.ParseErrors), text);
            }
            Assert.Contains("$", new Expression("a $ b").ParseErrors);
        }

        [Fact]
        public void PredictionsSeparateKeywordsIdentifiersNumbersAndAssignments()
        {
            // Pairs of token text and kind, whitespace included; the longest match wins, so absx
            // and pix are identifiers rather than abs and pi, and <<= and **= are single tokens.
            Assert.Equal(new[] { "abs/KEYWORD", "(/LPAREN", "absx/ID", ")/RPAREN", " /WS", "<<=/LEFTASSIGN", " /WS", "1.5e3/FLOAT", "+/ADD", "12/DECINT", "*/MULTIPLY", ".5/FLOAT", "**=/POWASSIGN", "pix/ID", "==/EQUAL", "false/BOOL" },
                Utilities.ParseExpression("abs(absx) <<= 1.5e3+12*.5**=pix==false").Select(t => t.Key + "/" + t.Value));
            // A left-hand side followed by an assignment operator is an assignment; a conditional
            // followed by one is an error; anything else is a plain conditional expression.
            Assert.Equal("Assign(ArrayIndex(a,I32:0),I32:1)", Tree(Parse("a[0] = 1")));
            Assert.Equal("Equality(a,I32:1)", Tree(Parse("a == 1")));
            Assert.False(new Expression("a + 1 = 2").IsValid);
            Assert.Equal("I64:4294967296", Tree(Parse("4294967296")));
            Assert.True(Utilities.IsValidIdentifier("abs_1"));
            Assert.False(Utilities.IsValidIdentifier("abs"));
            Assert.Contains("seqtimeus", Utilities.KeywordList());
            Assert.True(Utilities.IsValidIdentifier(Utilities.ConvertToValidIdentifier("1 speed-x")));
            // true, false and pi are keywords too.
            Assert.False(Utilities.IsValidIdentifier("pi"));
            Assert.Equal("_true", Utilities.ConvertToValidIdentifier("true"));
            Assert.Throws<System.ArgumentException>(() => new LocalDeclaration("pi", new DoubleValue(0)));
        }

        [Fact]
        public void ExpressionsOverSeveralLinesKeepTheirOperandTexts()
        {
            var e = Parse("y =\nx + 2");
            Assert.Equal("x + 2", e.Operands[1].ExpressionString);
            Assert.Equal("2", e.Operands[1].Operands[1].ExpressionString);
            e = Parse("y = x\r\n+ 2");
            Assert.Equal("Assign(y,Add(x,I32:2))", Tree(e));
            // With \r\n the operand text keeps the line break exactly as written.
            Assert.Equal("x\r\n+ 2", e.Operands[1].ExpressionString);
            // Replacing an operand splices its text in at the right place.
            e.Operands[1].Operands[1].SetString("z");
            Assert.Equal("y = x\r\n+ z", e.ExpressionString);
        }
    }
}

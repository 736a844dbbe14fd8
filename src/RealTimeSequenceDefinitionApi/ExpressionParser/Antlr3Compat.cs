// Adapts the generated lexer and parser, made for an older ANTLR 3 C# runtime, to
// Antlr3.Runtime 3.5.1, and predicts the lexer's decisions whose generated tables were lost.
namespace Antlr.Runtime.Collections
{
    /// <summary>
    /// Gives the generated code the non-generic stack type in the namespace it expects.
    /// </summary>
    internal class StackList : System.Collections.Stack { }
}

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ExpressionParser
{
    using System;
    using System.Text;
    using Antlr.Runtime;
    using Antlr.Runtime.Tree;

    /// <summary>
    /// A non-generic rule return scope over IToken with a settable Tree, so generated rules can
    /// attach the AST node they build.
    /// </summary>
    public class ParserRuleReturnScope : ParserRuleReturnScope<IToken>, IAstRuleReturnScope
    {
        public virtual object Tree { get; set; }
    }

    internal abstract class Parser : Antlr.Runtime.Parser
    {
        protected Parser(ITokenStream input, RecognizerSharedState state) : base(input, state) { }

        /// <summary>
        /// Exposes the runtime's protected input field under the property name the generated parser
        /// uses.
        /// </summary>
        protected ITokenStream Input { get { return input; } }
    }

    internal static class Antlr3CompatExtensions
    {
        public static object GetNilNode(this ITreeAdaptor adaptor)
        {
            return adaptor.Nil();
        }

        /// <summary>
        /// Maps the generated code's followingStackPointer onto the runtime's _fsp field. Reads and
        /// writes reach the same field, so follow-set pushes and pops stay balanced.
        /// </summary>
        extension(RecognizerSharedState state)
        {
            public int followingStackPointer
            {
                get { return state._fsp; }
                set { state._fsp = value; }
            }
        }

        extension(Antlr.Runtime.Lexer lexer)
        {
            // Gives generated lexer code its Input name for the runtime's CharStream.
            public ICharStream Input { get { return lexer.CharStream; } }
        }
    }

    /// <summary>
    /// The lexer's decisions: which keyword (decision 1), which form of float (decision 13) and
    /// which token rule (decision 16) the input ahead starts. Like a generated lexer, it commits
    /// to the one rule still viable, so "0b2" and "1e" are lexed as broken binary and float
    /// literals.
    /// </summary>
    internal static class LexerPredict
    {
        // In the order of the KEYWORD rule's alternatives.
        private static readonly string[] Keywords =
        {
            "abs", "abstime", "acos", "acosh", "acot", "acoth", "acsc", "acsch", "arraysize", "asec", "asech",
            "asin", "asinh", "atan", "atan2", "atanh", "ceil", "clearfault", "clearlasterror", "cos", "cosh",
            "cot", "coth", "csc", "csch", "deltat", "deltatus", "exp", "expm1", "fault", "fix", "floor",
            "getlasterror", "hypot", "isnan", "iteration", "ln", "ln1p", "log", "log10", "log2", "max", "min",
            "mod", "quotient", "pow", "pow10", "pow2", "rand", "recip", "rem", "round", "sec", "sech", "seqtime",
            "seqtimeus", "sign", "sin", "sinh", "sqrt", "tan", "tanh", "tickcountms", "tickcountus", "ythroot",
        };

        // The literal of each alternative of the Tokens rule from ASSIGN (2) to COMMA (43).
        private static readonly string[] Literals =
        {
            null, null, "=", "**=", "*=", "/=", "%=", "+=", "-=", "<<=", ">>=", "&=", "|=", "^=", "?", ":",
            "||", "&&", "|", "^", "&", "==", "!=", "<", ">", "<=", ">=", "<<", ">>", "+", "-", "*", "/", "%",
            "**", "!", "~", "++", "--", "[", "]", "(", ")", ",",
        };

        /// <summary>
        /// The alternative numbers of the Tokens rule. Keyword is 1, and 2 through 43 are indices
        /// into Literals, so these values must follow the grammar's order of alternatives.
        /// </summary>
        private const int KeywordAlt = 1, PiAlt = 44, BoolAlt = 45, IdAlt = 46, DecIntAlt = 47, BinIntAlt = 48,
            HexIntAlt = 49, FloatAlt = 50, WsAlt = 51, InvalidAlt = 52;

        private static bool IsIdStart(int c)
        {
            return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_';
        }

        private static bool IsDigit(int c)
        {
            return c >= '0' && c <= '9';
        }

        /// <summary>
        /// Reads the longest run of letters, digits and underscores from LA(1) on without consuming
        /// it. End of input returns a value that fails both tests, which ends the loop.
        /// </summary>
        private static string IdentifierAhead(IIntStream input)
        {
            var text = new StringBuilder();
            for (int i = 1; IsIdStart(input.LA(i)) || IsDigit(input.LA(i)); i++)
            {
                text.Append((char)input.LA(i));
            }
            return text.ToString();
        }

        public static int Keyword(IIntStream input)
        {
            // Compares whole words and returns a 1-based alternative, or 0 when the word is no
            // keyword. "atan2" gives 15, not the 14 of "atan".
            return Array.IndexOf(Keywords, IdentifierAhead(input)) + 1;
        }

        /// <summary>
        /// Returns 2 for a leading '.', 1 when a run of digits ends in '.', and 3 otherwise. "12.5"
        /// stops at i = 3 on '.' and gives 1; "1e5" gives 3.
        /// </summary>
        public static int Float(IIntStream input)
        {
            if (input.LA(1) == '.')
            {
                return 2;
            }
            int i = 1;
            while (IsDigit(input.LA(i)))
            {
                i++;
            }
            return input.LA(i) == '.' ? 1 : 3;
        }

        public static int Tokens(IIntStream input)
        {
            int c = input.LA(1);
            if (IsIdStart(c))
            {
                // Whole-word matching makes "absx" an identifier and "true" a boolean, while
                // "truex" is an identifier.
                string word = IdentifierAhead(input);
                if (Array.IndexOf(Keywords, word) >= 0) return KeywordAlt;
                if (word == "pi") return PiAlt;
                return word == "true" || word == "false" ? BoolAlt : IdAlt;
            }
            if (IsDigit(c))
            {
                // Only the second character is checked; a digit after "0b" or "0x" is left to the
                // chosen rule.
                if (c == '0' && input.LA(2) == 'b') return BinIntAlt;
                if (c == '0' && input.LA(2) == 'x') return HexIntAlt;
                int i = 1;
                while (IsDigit(input.LA(i)))
                {
                    i++;
                }
                int next = input.LA(i);
                // The run of digits decides the case: "42)" stops on ')' and is a decimal integer,
                // while "12." or "3E" is a float.
                return next == '.' || next == 'e' || next == 'E' ? FloatAlt : DecIntAlt;
            }
            if (c == '.')
            {
                // No literal starts with '.', so a '.' without a digit after it can only be
                // invalid.
                return IsDigit(input.LA(2)) ? FloatAlt : InvalidAlt;
            }
            if (c == ' ' || c == '\t' || c == '\n' || c == '\r')
            {
                return WsAlt;
            }
            // Longest match among the operator literals. Index 0 and 1 are null, so the loop
            // starts at 2. For "**=", alternative 3 matches all three characters, and every later
            // literal is skipped by the length check.
            int best = InvalidAlt, bestLength = 0;
            for (int alt = 2; alt < Literals.Length; alt++)
            {
                string literal = Literals[alt];
                if (literal.Length <= bestLength) continue;
                int k = 0;
                while (k < literal.Length && input.LA(k + 1) == literal[k])
                {
                    k++;
                }
                if (k == literal.Length)
                {
                    best = alt;
                    bestLength = literal.Length;
                }
            }
            // InvalidAlt remains when no literal matches the characters ahead.
            return best;
        }
    }
}

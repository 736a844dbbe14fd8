/*
 * Converts an Operator value to the symbol text used to display it. Listed operators map to fixed
 * strings. Any other value falls back to the caller's id, or to the enum name when no id is given.
 * Negate and Subtract both map to "-", so the text cannot be turned back into a unique operator.
 */
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
	internal static class OperatorExtensions
	{
        /// <summary>
        /// Passes an empty id, so unlisted operators come back as their enum member name.
        /// </summary>
        public static string GetOperatorString(this Operator op)
        {
            return GetOperatorString(op, string.Empty);
        }
        public static string GetOperatorString(this Operator op, string id)
        {
            switch (op)
            {
                case Operator.Add:
                    return "+";
                case Operator.AddAssign:
                    return "+=";
                case Operator.ANDAssign:
                    return "&=";
                case Operator.ArrayIndex:
                    return "[]";
                case Operator.Assign:
                    return "=";
                case Operator.BitwiseAnd:
                    return "&";
                case Operator.BitwiseNot:
                    return "~";
                case Operator.BitwiseOr:
                    return "|";
                case Operator.BitwiseXOr:
                    return "^";
                case Operator.Conditional:
                    return "?:";
                case Operator.Divide:
                    return "/";
                case Operator.DivideAssign:
                    return "/=";
                case Operator.Equality:
                    return "==";
                case Operator.Exponent:
                    return "**";
                case Operator.Greater:
                    return ">";
                case Operator.GreaterOrEqual:
                    return ">=";
                case Operator.Inequality:
                    return "!=";
                case Operator.LeftShift:
                    return "<<";
                case Operator.LeftShiftAssign:
                    return "<<=";
                case Operator.Less:
                    return "<";
                case Operator.LessOrEqual:
                    return "<=";
                case Operator.LogicalAnd:
                    return "&&";
                case Operator.LogicalNot:
                    return "!";
                case Operator.LogicalOr:
                    return "||";
                case Operator.Modulo:
                    return "%";
                case Operator.ModuloAssign:
                    return "%=";
                case Operator.Multiply:
                    return "*";
                case Operator.MultiplyAssign:
                    return "*=";
                case Operator.Negate:
                    return "-";
                case Operator.ORAssign:
                    return "|=";
                // The prefix increment and decrement forms carry a leading space and the postfix
                // forms a trailing space, so the two forms of each produce different strings.
                case Operator.PreDecrement:
                    return " --";
                case Operator.PreIncrement:
                    return " ++";
                case Operator.PostDecrement:
                    return "-- ";
                case Operator.PostIncrement:
                    return "++ ";
                case Operator.PowerAssign:
                    return "**=";
                case Operator.RightShift:
                    return ">>";
                case Operator.RightShiftAssign:
                    return ">>=";
                case Operator.Subtract:
                    return "-";
                case Operator.SubtractAssign:
                    return "-=";
                case Operator.XORAssign:
                    return "^=";
                // Reached for any Operator not listed above. With id null or empty the result is
                // op.ToString(); otherwise the id is returned unchanged, whatever the operator.
                default:
                    if (string.IsNullOrEmpty(id))
                        return op.ToString();
                    else return id;
            }
        }
	}
}

/*
 * Declares option enums for a CSV reader that cover missing fields, parse errors and value
 * trimming.
 */
namespace LumenWorks.Framework.IO.Csv
{
    internal enum MissingFieldAction
    {
        ParseError,
        ReplaceByEmpty,
        ReplaceByNull,
    }

    internal enum ParseErrorAction
    {
        RaiseEvent,
        AdvanceToNextLine,
        ThrowException,
    }

    [System.Flags]
    internal enum ValueTrimmingOptions
    {
        None = 0,
        UnquotedOnly = 1,
        QuotedOnly = 2,
        /// <summary>
        /// All is 3, both flag bits set, so HasFlag is true for either single option.
        /// </summary>
        All = UnquotedOnly | QuotedOnly,
    }
}

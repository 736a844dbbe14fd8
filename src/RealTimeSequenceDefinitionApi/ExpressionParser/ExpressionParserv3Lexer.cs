/*
 * Splits expression text into typed tokens on top of the ANTLR runtime lexer, and records error
 * messages in a list as it goes. For each token the base lexer calls mTokens, which gets an
 * alternative number from LexerPredict.Tokens and runs exactly one rule method. That method
 * consumes the matching characters and writes the token type and channel into the shared
 * recognizer state, from which the base lexer builds the token. Whitespace is sent to the hidden
 * channel, and a character taken by the INVALID rule goes to channel 99 after its message is
 * recorded. Valid and Errors expose the collected messages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using RecognitionException = Antlr.Runtime.RecognitionException;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ExpressionParser {
internal class ExpressionParserv3Lexer : global::Antlr.Runtime.Lexer
{
    /// <summary>
    /// These numbers are what the rule methods write into state.type, so any code that reads the
    /// tokens must use the same values; changing one here without changing its users breaks
    /// recognition. The values 4 to 56 are each used once, and EOF is -1.
    /// </summary>
    public const int ADD = 32;
    public const int QMARK = 17;
    public const int LOGICNOT = 38;
    public const int LOGICAND = 20;
    /// <summary>
    /// Every function name accepted by mKEYWORD gets this single type, so only the token text tells
    /// which function was written.
    /// </summary>
    public const int KEYWORD = 52;
    public const int MODASSIGN = 9;
    public const int DECREMENT = 41;
    public const int XORASSIGN = 16;
    public const int LOGICOR = 19;
    public const int ID = 4;
    public const int ANDASSIGN = 14;
    public const int LESSEQ = 28;
    public const int HEXINT = 44;
    public const int LSQBRACKET = 50;
    public const int MODULO = 36;
    public const int LPAREN = 48;
    public const int RSQBRACKET = 51;
    public const int RPAREN = 49;
    public const int RIGHTSHIFT = 31;
    public const int NOTEQUAL = 25;
    public const int LEFTASSIGN = 12;
    public const int LESS = 26;
    public const int MULTIPLY = 34;
    public const int LEFTSHIFT = 30;
    public const int BININT = 43;
    public const int FLOAT = 45;
    public const int MULASSIGN = 7;
    public const int ADDASSIGN = 10;
    public const int ASSIGN = 5;
    /// <summary>
    /// Type given to a single character taken by the INVALID rule; such tokens are also moved to
    /// channel 99.
    /// </summary>
    public const int INVALID = 56;
    public const int ORASSIGN = 15;
    public const int SUBTRACT = 33;
    public const int DIVIDE = 35;
    public const int GREATEREQ = 29;
    public const int BITOR = 21;
    public const int DECINT = 42;
    public const int RIGHTASSIGN = 13;
    /// <summary>
    /// Whitespace tokens carry this type, but mWS puts them on the hidden channel.
    /// </summary>
    public const int WS = 55;
    /// <summary>
    /// Same value the ANTLR runtime uses for end of input.
    /// </summary>
    public const int EOF = -1;
    public const int COMMA = 53;
    public const int BITAND = 23;
    public const int BITXOR = 22;
    public const int POWASSIGN = 6;
    public const int EQUAL = 24;
    public const int GREATER = 27;
    public const int POWER = 39;
    public const int COLON = 18;
    public const int BITNOT = 37;
    public const int INCREMENT = 40;
    public const int BOOL = 46;
    public const int PI = 47;
    /// <summary>
    /// mEXPONENT never writes state.type and mTokens has no case for it, so no token carries this
    /// type; exponent text always ends up inside a FLOAT token.
    /// </summary>
    public const int EXPONENT = 54;
    public const int SUBASSIGN = 11;
    public const int DIVASSIGN = 8;


    /// <summary>
    /// Messages from ReportInvalidChar and ReportError are appended here in the order the problems
    /// are met. Nothing in this class removes entries, so the list only grows for the life of the
    /// lexer instance.
    /// </summary>
    private List<string> errors = new List<string>();
    /// <summary>
    /// True exactly when no message has been recorded, which also holds for a lexer that has not
    /// read any input yet.
    /// </summary>
    public bool Valid { get { return this.errors.Count == 0; } }
    /// <summary>
    /// Returns the live list rather than a copy, so anything a caller adds or removes changes what
    /// Valid reports.
    /// </summary>
    public List<string> Errors { get { return this.errors; } }

    /// <summary>
    /// Records one message for a rejected character; mINVALID calls it with the zero-based index of
    /// that character. The index is shifted by one so the message shows a one-based position: the
    /// '$' in "a$b" has index 1 and is reported as position 2. The third format argument is the
    /// lexer's Text at the moment of the call, and the wording comes from the InvalidCharacters
    /// resource formatted with the current culture.
    /// </summary>
    public void ReportInvalidChar(char invalidChar, int location)
    {
        this.errors.Add(
            string.Format(
                CultureInfo.CurrentCulture,
                Properties.Resources.InvalidCharacters,
                invalidChar,
                location+1,
                this.Text));
    }

    /// <summary>
    /// Method override to provide custom error message.  Originally, ANTLR just passes the RecognitionException
    /// to the parser, which passes it to the caller.  In the caller, the RecognitionException is caught and a
    /// generic message is synthesized.  We do similar processing here to handle RecognitionExceptions of type
    /// EarlyExitException that are thrown by the lexer.  For all other exceptions, we just return the original
    /// RecognitionException message of an unhandled type.
    /// </summary>
    /// <param name="e"></param>
    public override void ReportError(RecognitionException e)
    {
        // The base handling runs first, before anything is added to the list.
        base.ReportError(e);

        // The one-or-more loops in this lexer throw EarlyExitException when their first pass finds
        // nothing to match, for example "0x" with no hex digit after it, or "1e" with no exponent
        // digits.
        if (e is EarlyExitException)
        {
            // The is test above guarantees that this cast yields a non-null value.
            EarlyExitException eeException = e as EarlyExitException;
            // The column is made one-based: for "0x" at the start of a line the hex digit loop
            // stops at column 2, so the message shows 3. The wording comes from the
            // EarlyExitException resource and is formatted with the current culture.
            this.errors.Add(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Properties.Resources.EarlyExitException,
                    eeException.CharPositionInLine+1,
                    this.Text));
        }
        else
        {
            // Every other exception type gets a fixed English message naming the runtime exception
            // type and the input stream's ToString, not a resource string.
            this.errors.Add("Unhandled " + e.GetType().Name + " in Lexer while lexing " + this.Input.ToString());
        }
    }


    /// <summary>
    /// Attaches no character stream; one has to be given to the base lexer before any token can be
    /// read.
    /// </summary>
    public ExpressionParserv3Lexer() 
    {
    }
    
    /// <summary>
    /// Passes a null shared state, which the ANTLR base recognizer replaces with a fresh one.
    /// </summary>
    public ExpressionParserv3Lexer(ICharStream input)
		: this(input, null)
    {
    }

    /// <summary>
    /// A supplied shared state lets this lexer work off the same type, channel and recovery fields
    /// as another recognizer; every rule method below writes its result straight into that state.
    /// </summary>
    public ExpressionParserv3Lexer(ICharStream input, RecognizerSharedState state)
		: base(input, state)
    {
    }

    /// <summary>
    /// Name of the grammar whose rules these methods follow, exposed through the base recognizer's
    /// property.
    /// </summary>
    public override string GrammarFileName
    {
    	get { return "ExpressionParserv3.g";}
    }

    // $ANTLR start "KEYWORD"
    public void mKEYWORD() // throws RecognitionException [2]
    {
    		// One token type covers every function name below; whichever case runs, the token
    		// leaves with type KEYWORD on the default channel.
    		int _type = KEYWORD;
    		int _channel = DefaultTokenChannel;
    	
    	// ExpressionParserv3.g:345:1: ( 'abs' | 'abstime' | 'acos' | 'acosh' | 'acot' | 'acoth' | 'acsc' | 'acsch' | 'arraysize' | 'asec' | 'asech' | 'asin' | 'asinh' | 'atan' | 'atan2' | 'atanh' | 'ceil' | 'clearfault' | 'clearlasterror' | 'cos' | 'cosh' | 'cot' | 'coth' | 'csc' | 'csch' | 'deltat' | 'deltatus' | 'exp' | 'expm1' | 'fault' | 'fix' | 'floor' | 'getlasterror' | 'hypot' | 'isnan' | 'iteration' | 'ln' | 'ln1p' | 'log' | 'log10' | 'log2' | 'max' | 'min' | 'mod' | 'quotient' | 'pow' | 'pow10' | 'pow2' | 'rand' | 'recip' | 'rem' | 'round' | 'sec' | 'sech' | 'seqtime' | 'seqtimeus' | 'sign' | 'sin' | 'sinh' | 'sqrt' | 'tan' | 'tanh' | 'tickcountms' | 'tickcountus' | 'ythroot' )
    		int alt1 = 65;
    		// The number returned here alone decides how many characters this token consumes. Many
    		// names share a prefix, such as 'abs' and 'abstime', and each Match call below checks
    		// and consumes exactly its own letters, so the length is settled by this choice and
    		// not by the switch. Case numbers follow the order of the alternatives listed in the
    		// comment above, so renumbering or reordering cases would break the mapping with
    		// LexerPredict.Keyword.
    		alt1 = LexerPredict.Keyword(input);
    		switch (alt1) 
    		{
    		    case 1 :
    		        // ExpressionParserv3.g:345:3: 'abs'
    		        {
    		            // Match compares the input one character at a time and throws on the first
    		            // character that differs. If this case ran on "abstime", only "abs" would
    		            // be consumed and "time" would start the next token.
    		            Match("abs"); 
    		    	
    		        }
    		    	break;
    		    case 2 :
    		        // ExpressionParserv3.g:345:9: 'abstime'
    		        {
    		            // Longer name sharing the 'abs' prefix with case 1; the whole seven
    		            // letters must be present or Match throws.
    		            Match("abstime"); 
    		    	
    		        }
    		    	break;
    		    case 3 :
    		        // ExpressionParserv3.g:345:19: 'acos'
    		        {
    		            // 'acos' is a prefix of 'acosh' in case 4, so which of the two applies is
    		            // decided before the switch.
    		            Match("acos"); 
    		    	
    		        }
    		    	break;
    		    case 4 :
    		        // ExpressionParserv3.g:345:26: 'acosh'
    		        {
    		            Match("acosh"); 
    		    	
    		        }
    		    	break;
    		    case 5 :
    		        // ExpressionParserv3.g:345:34: 'acot'
    		        {
    		            // 'acot' and 'acoth' differ only by the trailing 'h', like the other
    		            // hyperbolic pairs in this list.
    		            Match("acot"); 
    		    	
    		        }
    		    	break;
    		    case 6 :
    		        // ExpressionParserv3.g:345:41: 'acoth'
    		        {
    		            Match("acoth"); 
    		    	
    		        }
    		    	break;
    		    case 7 :
    		        // ExpressionParserv3.g:345:49: 'acsc'
    		        {
    		            // 'acsc' is a prefix of 'acsch' in case 8.
    		            Match("acsc"); 
    		    	
    		        }
    		    	break;
    		    case 8 :
    		        // ExpressionParserv3.g:345:56: 'acsch'
    		        {
    		            Match("acsch"); 
    		    	
    		        }
    		    	break;
    		    case 9 :
    		        // ExpressionParserv3.g:345:64: 'arraysize'
    		        {
    		            // The longest name starting with 'a'; no other name here starts with 'ar',
    		            // so no prefix overlap applies to it.
    		            Match("arraysize"); 
    		    	
    		        }
    		    	break;
    		    case 10 :
    		        // ExpressionParserv3.g:345:76: 'asec'
    		        {
    		            Match("asec"); 
    		    	
    		        }
    		    	break;
    		    case 11 :
    		        // ExpressionParserv3.g:345:83: 'asech'
    		        {
    		            Match("asech"); 
    		    	
    		        }
    		    	break;
    		    case 12 :
    		        // ExpressionParserv3.g:345:91: 'asin'
    		        {
    		            Match("asin"); 
    		    	
    		        }
    		    	break;
    		    case 13 :
    		        // ExpressionParserv3.g:345:98: 'asinh'
    		        {
    		            Match("asinh"); 
    		    	
    		        }
    		    	break;
    		    case 14 :
    		        // ExpressionParserv3.g:345:106: 'atan'
    		        {
    		            // 'atan' is a prefix of both 'atan2' and 'atanh', so three cases share
    		            // these four letters.
    		            Match("atan"); 
    		    	
    		        }
    		    	break;
    		    case 15 :
    		        // ExpressionParserv3.g:345:113: 'atan2'
    		        {
    		            // The digit is part of the name; as the ID rule also allows digits after
    		            // the first character, 'atan2' fits both the keyword and identifier
    		            // patterns.
    		            Match("atan2"); 
    		    	
    		        }
    		    	break;
    		    case 16 :
    		        // ExpressionParserv3.g:345:121: 'atanh'
    		        {
    		            Match("atanh"); 
    		    	
    		        }
    		    	break;
    		    case 17 :
    		        // ExpressionParserv3.g:345:129: 'ceil'
    		        {
    		            Match("ceil"); 
    		    	
    		        }
    		    	break;
    		    case 18 :
    		        // ExpressionParserv3.g:345:136: 'clearfault'
    		        {
    		            // 'clearfault' and 'clearlasterror' in case 19 share the first five
    		            // letters and differ from the sixth on.
    		            Match("clearfault"); 
    		    	
    		        }
    		    	break;
    		    case 19 :
    		        // ExpressionParserv3.g:345:149: 'clearlasterror'
    		        {
    		            Match("clearlasterror"); 
    		    	
    		        }
    		    	break;
    		    case 20 :
    		        // ExpressionParserv3.g:345:166: 'cos'
    		        {
    		            // 'cos' is a prefix of 'cosh', and 'cot' of 'coth'; all four start with
    		            // 'co'.
    		            Match("cos"); 
    		    	
    		        }
    		    	break;
    		    case 21 :
    		        // ExpressionParserv3.g:345:173: 'cosh'
    		        {
    		            Match("cosh"); 
    		    	
    		        }
    		    	break;
    		    case 22 :
    		        // ExpressionParserv3.g:345:181: 'cot'
    		        {
    		            Match("cot"); 
    		    	
    		        }
    		    	break;
    		    case 23 :
    		        // ExpressionParserv3.g:345:188: 'coth'
    		        {
    		            Match("coth"); 
    		    	
    		        }
    		    	break;
    		    case 24 :
    		        // ExpressionParserv3.g:345:195: 'csc'
    		        {
    		            // 'csc' is a prefix of 'csch' in case 25.
    		            Match("csc"); 
    		    	
    		        }
    		    	break;
    		    case 25 :
    		        // ExpressionParserv3.g:345:202: 'csch'
    		        {
    		            Match("csch"); 
    		    	
    		        }
    		    	break;
    		    case 26 :
    		        // ExpressionParserv3.g:345:210: 'deltat'
    		        {
    		            // 'deltat' is a prefix of 'deltatus' in case 27, so "deltatus" read
    		            // through this case would leave "us" for the next token.
    		            Match("deltat"); 
    		    	
    		        }
    		    	break;
    		    case 27 :
    		        // ExpressionParserv3.g:345:219: 'deltatus'
    		        {
    		            Match("deltatus"); 
    		    	
    		        }
    		    	break;
    		    case 28 :
    		        // ExpressionParserv3.g:345:230: 'exp'
    		        {
    		            // 'exp' is a prefix of 'expm1' in case 29.
    		            Match("exp"); 
    		    	
    		        }
    		    	break;
    		    case 29 :
    		        // ExpressionParserv3.g:345:237: 'expm1'
    		        {
    		            // Contains a digit, so like 'atan2' it also fits the identifier pattern.
    		            Match("expm1"); 
    		    	
    		        }
    		    	break;
    		    case 30 :
    		        // ExpressionParserv3.g:345:245: 'fault'
    		        {
    		            // Shares its first two letters with 'false', which the BOOL rule matches,
    		            // and its first letter with 'fix' and 'floor'; mTokens picks between
    		            // KEYWORD and BOOL before either method runs.
    		            Match("fault"); 
    		    	
    		        }
    		    	break;
    		    case 31 :
    		        // ExpressionParserv3.g:345:253: 'fix'
    		        {
    		            Match("fix"); 
    		    	
    		        }
    		    	break;
    		    case 32 :
    		        // ExpressionParserv3.g:345:259: 'floor'
    		        {
    		            Match("floor"); 
    		    	
    		        }
    		    	break;
    		    case 33 :
    		        // ExpressionParserv3.g:345:267: 'getlasterror'
    		        {
    		            // Shares the 'lasterror' ending with 'clearlasterror' but has no common
    		            // prefix with it, so the two never compete.
    		            Match("getlasterror"); 
    		    	
    		        }
    		    	break;
    		    case 34 :
    		        // ExpressionParserv3.g:345:282: 'hypot'
    		        {
    		            Match("hypot"); 
    		    	
    		        }
    		    	break;
    		    case 35 :
    		        // ExpressionParserv3.g:345:290: 'isnan'
    		        {
    		            Match("isnan"); 
    		    	
    		        }
    		    	break;
    		    case 36 :
    		        // ExpressionParserv3.g:345:298: 'iteration'
    		        {
    		            Match("iteration"); 
    		    	
    		        }
    		    	break;
    		    case 37 :
    		        // ExpressionParserv3.g:345:310: 'ln'
    		        {
    		            // 'ln' is the shortest name in the list and a prefix of 'ln1p' in case 38.
    		            Match("ln"); 
    		    	
    		        }
    		    	break;
    		    case 38 :
    		        // ExpressionParserv3.g:345:315: 'ln1p'
    		        {
    		            Match("ln1p"); 
    		    	
    		        }
    		    	break;
    		    case 39 :
    		        // ExpressionParserv3.g:345:322: 'log'
    		        {
    		            // 'log' is a prefix of both 'log10' and 'log2'.
    		            Match("log"); 
    		    	
    		        }
    		    	break;
    		    case 40 :
    		        // ExpressionParserv3.g:345:328: 'log10'
    		        {
    		            Match("log10"); 
    		    	
    		        }
    		    	break;
    		    case 41 :
    		        // ExpressionParserv3.g:345:336: 'log2'
    		        {
    		            Match("log2"); 
    		    	
    		        }
    		    	break;
    		    case 42 :
    		        // ExpressionParserv3.g:345:343: 'max'
    		        {
    		            Match("max"); 
    		    	
    		        }
    		    	break;
    		    case 43 :
    		        // ExpressionParserv3.g:345:349: 'min'
    		        {
    		            Match("min"); 
    		    	
    		        }
    		    	break;
    		    case 44 :
    		        // ExpressionParserv3.g:345:355: 'mod'
    		        {
    		            // 'max', 'min' and 'mod' differ from the second letter, so none is a
    		            // prefix of another.
    		            Match("mod"); 
    		    	
    		        }
    		    	break;
    		    case 45 :
    		        // ExpressionParserv3.g:345:361: 'quotient'
    		        {
    		            // Listed here between 'mod' and 'pow' rather than in alphabetical order;
    		            // the case number follows the list above, not the spelling.
    		            Match("quotient"); 
    		    	
    		        }
    		    	break;
    		    case 46 :
    		        // ExpressionParserv3.g:345:372: 'pow'
    		        {
    		            // 'pow' is a prefix of 'pow10' and 'pow2', and shares its first letter
    		            // with the PI rule's 'pi', which mTokens handles separately.
    		            Match("pow"); 
    		    	
    		        }
    		    	break;
    		    case 47 :
    		        // ExpressionParserv3.g:345:378: 'pow10'
    		        {
    		            Match("pow10"); 
    		    	
    		        }
    		    	break;
    		    case 48 :
    		        // ExpressionParserv3.g:345:386: 'pow2'
    		        {
    		            Match("pow2"); 
    		    	
    		        }
    		    	break;
    		    case 49 :
    		        // ExpressionParserv3.g:345:393: 'rand'
    		        {
    		            // 'rand', 'recip', 'rem' and 'round' all start with 'r'; 'recip' and 'rem'
    		            // also share 're'.
    		            Match("rand"); 
    		    	
    		        }
    		    	break;
    		    case 50 :
    		        // ExpressionParserv3.g:345:400: 'recip'
    		        {
    		            Match("recip"); 
    		    	
    		        }
    		    	break;
    		    case 51 :
    		        // ExpressionParserv3.g:345:408: 'rem'
    		        {
    		            Match("rem"); 
    		    	
    		        }
    		    	break;
    		    case 52 :
    		        // ExpressionParserv3.g:345:414: 'round'
    		        {
    		            Match("round"); 
    		    	
    		        }
    		    	break;
    		    case 53 :
    		        // ExpressionParserv3.g:345:422: 'sec'
    		        {
    		            // 'sec' is a prefix of 'sech' and shares 'se' with 'seqtime' and
    		            // 'seqtimeus'.
    		            Match("sec"); 
    		    	
    		        }
    		    	break;
    		    case 54 :
    		        // ExpressionParserv3.g:345:428: 'sech'
    		        {
    		            Match("sech"); 
    		    	
    		        }
    		    	break;
    		    case 55 :
    		        // ExpressionParserv3.g:345:435: 'seqtime'
    		        {
    		            // 'seqtime' is a prefix of 'seqtimeus' in case 56, so reading "seqtimeus"
    		            // through this case would leave "us" behind.
    		            Match("seqtime"); 
    		    	
    		        }
    		    	break;
    		    case 56 :
    		        // ExpressionParserv3.g:345:445: 'seqtimeus'
    		        {
    		            Match("seqtimeus"); 
    		    	
    		        }
    		    	break;
    		    case 57 :
    		        // ExpressionParserv3.g:345:457: 'sign'
    		        {
    		            // 'sign', 'sin' and 'sinh' share 'si'; 'sin' is a prefix of 'sinh'.
    		            Match("sign"); 
    		    	
    		        }
    		    	break;
    		    case 58 :
    		        // ExpressionParserv3.g:345:464: 'sin'
    		        {
    		            Match("sin"); 
    		    	
    		        }
    		    	break;
    		    case 59 :
    		        // ExpressionParserv3.g:345:470: 'sinh'
    		        {
    		            Match("sinh"); 
    		    	
    		        }
    		    	break;
    		    case 60 :
    		        // ExpressionParserv3.g:345:477: 'sqrt'
    		        {
    		            Match("sqrt"); 
    		    	
    		        }
    		    	break;
    		    case 61 :
    		        // ExpressionParserv3.g:345:484: 'tan'
    		        {
    		            // 'tan' is a prefix of 'tanh' in case 62.
    		            Match("tan"); 
    		    	
    		        }
    		    	break;
    		    case 62 :
    		        // ExpressionParserv3.g:345:490: 'tanh'
    		        {
    		            Match("tanh"); 
    		    	
    		        }
    		    	break;
    		    case 63 :
    		        // ExpressionParserv3.g:345:497: 'tickcountms'
    		        {
    		            // 'tickcountms' and 'tickcountus' differ only in their last two letters,
    		            // so all nine leading letters match in either case.
    		            Match("tickcountms"); 
    		    	
    		        }
    		    	break;
    		    case 64 :
    		        // ExpressionParserv3.g:345:511: 'tickcountus'
    		        {
    		            Match("tickcountus"); 
    		    	
    		        }
    		    	break;
    		    case 65 :
    		        // ExpressionParserv3.g:345:525: 'ythroot'
    		        {
    		            // Last alternative, number 65, which equals the starting value of alt1;
    		            // that starting value is always replaced by the prediction before the
    		            // switch.
    		            Match("ythroot"); 
    		    	
    		        }
    		    	break;
    		
    		}
    		// The base lexer builds the emitted token from these two fields after mTokens returns;
    		// they are reached only when the Match call above succeeded.
    		state.type = _type;
    		state.channel = _channel;
    	}
     
    // $ANTLR end "KEYWORD"

    // $ANTLR start "ASSIGN"
    public void mASSIGN() // throws RecognitionException [2]
    {
    		// Only the single '=' is matched here; "==" is the EQUAL rule, and since Match('=')
    		// consumes one character, the choice between them is made before this method runs.
    		int _type = ASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:364:9: ( '=' )
    	    // ExpressionParserv3.g:364:11: '='
    	    {
    	        Match('='); 
    	    
    	    }
    	
    	    // Reached only when Match succeeds; on a mismatch the exception propagates and leaves
    	    // state.type and state.channel as they were.
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "ASSIGN"

    // $ANTLR start "POWASSIGN"
    public void mPOWASSIGN() // throws RecognitionException [2]
    {
    		int _type = POWASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:371:11: ( '**=' )
    	    // ExpressionParserv3.g:371:13: '**='
    	    {
    	        // Three characters; its text overlaps with POWER "**", MULASSIGN "*=" and MULTIPLY
    	        // "*", which each consume fewer characters.
    	        Match("**="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "POWASSIGN"

    // $ANTLR start "MULASSIGN"
    public void mMULASSIGN() // throws RecognitionException [2]
    {
    		int _type = MULASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:378:11: ( '*=' )
    	    // ExpressionParserv3.g:378:13: '*='
    	    {
    	        // Two characters starting with '*', distinct from "**" because the second
    	        // character is '='.
    	        Match("*="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "MULASSIGN"

    // $ANTLR start "DIVASSIGN"
    public void mDIVASSIGN() // throws RecognitionException [2]
    {
    		int _type = DIVASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:385:11: ( '/=' )
    	    // ExpressionParserv3.g:385:13: '/='
    	    {
    	        // Only "/=" is matched; a lone '/' is the DIVIDE rule.
    	        Match("/="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "DIVASSIGN"

    // $ANTLR start "MODASSIGN"
    public void mMODASSIGN() // throws RecognitionException [2]
    {
    		int _type = MODASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:392:11: ( '%=' )
    	    // ExpressionParserv3.g:392:13: '%='
    	    {
    	        // Only "%=" is matched; a lone '%' is the MODULO rule.
    	        Match("%="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "MODASSIGN"

    // $ANTLR start "ADDASSIGN"
    public void mADDASSIGN() // throws RecognitionException [2]
    {
    		int _type = ADDASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:399:11: ( '+=' )
    	    // ExpressionParserv3.g:399:13: '+='
    	    {
    	        // Shares its first character with INCREMENT "++" and ADD "+".
    	        Match("+="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "ADDASSIGN"

    // $ANTLR start "SUBASSIGN"
    public void mSUBASSIGN() // throws RecognitionException [2]
    {
    		int _type = SUBASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:406:11: ( '-=' )
    	    // ExpressionParserv3.g:406:13: '-='
    	    {
    	        // Shares its first character with DECREMENT "--" and SUBTRACT "-".
    	        Match("-="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "SUBASSIGN"

    // $ANTLR start "LEFTASSIGN"
    public void mLEFTASSIGN() // throws RecognitionException [2]
    {
    		int _type = LEFTASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:413:11: ( '<<=' )
    	    // ExpressionParserv3.g:413:13: '<<='
    	    {
    	        // Overlaps with LEFTSHIFT "<<", LESSEQ "<=" and LESS "<"; all four start with '<'.
    	        Match("<<="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "LEFTASSIGN"

    // $ANTLR start "RIGHTASSIGN"
    public void mRIGHTASSIGN() // throws RecognitionException [2]
    {
    		int _type = RIGHTASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:420:12: ( '>>=' )
    	    // ExpressionParserv3.g:420:14: '>>='
    	    {
    	        // Overlaps with RIGHTSHIFT ">>", GREATEREQ ">=" and GREATER ">".
    	        Match(">>="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "RIGHTASSIGN"

    // $ANTLR start "ANDASSIGN"
    public void mANDASSIGN() // throws RecognitionException [2]
    {
    		int _type = ANDASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:427:11: ( '&=' )
    	    // ExpressionParserv3.g:427:13: '&='
    	    {
    	        // Overlaps with LOGICAND "&&" and BITAND "&".
    	        Match("&="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "ANDASSIGN"

    // $ANTLR start "ORASSIGN"
    public void mORASSIGN() // throws RecognitionException [2]
    {
    		int _type = ORASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:434:10: ( '|=' )
    	    // ExpressionParserv3.g:434:12: '|='
    	    {
    	        // Overlaps with LOGICOR "||" and BITOR "|".
    	        Match("|="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "ORASSIGN"

    // $ANTLR start "XORASSIGN"
    public void mXORASSIGN() // throws RecognitionException [2]
    {
    		int _type = XORASSIGN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:441:11: ( '^=' )
    	    // ExpressionParserv3.g:441:13: '^='
    	    {
    	        // Overlaps only with BITXOR "^".
    	        Match("^="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "XORASSIGN"

    // $ANTLR start "QMARK"
    public void mQMARK() // throws RecognitionException [2]
    {
    		int _type = QMARK;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:448:7: ( '?' )
    	    // ExpressionParserv3.g:448:9: '?'
    	    {
    	        // No other rule's text starts with '?', so this character never competes with a
    	        // longer token.
    	        Match('?'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "QMARK"

    // $ANTLR start "COLON"
    public void mCOLON() // throws RecognitionException [2]
    {
    		int _type = COLON;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:455:7: ( ':' )
    	    // ExpressionParserv3.g:455:9: ':'
    	    {
    	        // No other rule's text starts with ':', so this character never competes with a
    	        // longer token.
    	        Match(':'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "COLON"

    // $ANTLR start "LOGICOR"
    public void mLOGICOR() // throws RecognitionException [2]
    {
    		int _type = LOGICOR;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:462:10: ( '||' )
    	    // ExpressionParserv3.g:462:12: '||'
    	    {
    	        // Two characters; a single '|' is BITOR and "|=" is ORASSIGN.
    	        Match("||"); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "LOGICOR"

    // $ANTLR start "LOGICAND"
    public void mLOGICAND() // throws RecognitionException [2]
    {
    		int _type = LOGICAND;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:469:11: ( '&&' )
    	    // ExpressionParserv3.g:469:13: '&&'
    	    {
    	        // Two characters; a single '&' is BITAND and "&=" is ANDASSIGN.
    	        Match("&&"); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "LOGICAND"

    // $ANTLR start "BITOR"
    public void mBITOR() // throws RecognitionException [2]
    {
    		int _type = BITOR;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:476:8: ( '|' )
    	    // ExpressionParserv3.g:476:10: '|'
    	    {
    	        // Consumes one character, so input "||" routed here would produce two BITOR tokens
    	        // instead of one LOGICOR.
    	        Match('|'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "BITOR"

    // $ANTLR start "BITXOR"
    public void mBITXOR() // throws RecognitionException [2]
    {
    		int _type = BITXOR;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:483:9: ( '^' )
    	    // ExpressionParserv3.g:483:11: '^'
    	    {
    	        // The caret is a bitwise operator here; power is written with "**".
    	        Match('^'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "BITXOR"

    // $ANTLR start "BITAND"
    public void mBITAND() // throws RecognitionException [2]
    {
    		int _type = BITAND;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:490:9: ( '&' )
    	    // ExpressionParserv3.g:490:11: '&'
    	    {
    	        // Consumes one character; "&&" and "&=" are separate rules.
    	        Match('&'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "BITAND"

    // $ANTLR start "EQUAL"
    public void mEQUAL() // throws RecognitionException [2]
    {
    		int _type = EQUAL;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:497:8: ( '==' )
    	    // ExpressionParserv3.g:497:10: '=='
    	    {
    	        // Equality uses two characters; a single '=' is ASSIGN.
    	        Match("=="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "EQUAL"

    // $ANTLR start "NOTEQUAL"
    public void mNOTEQUAL() // throws RecognitionException [2]
    {
    		int _type = NOTEQUAL;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:504:11: ( '!=' )
    	    // ExpressionParserv3.g:504:13: '!='
    	    {
    	        // Overlaps with LOGICNOT "!" in its first character.
    	        Match("!="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "NOTEQUAL"

    // $ANTLR start "LESS"
    public void mLESS() // throws RecognitionException [2]
    {
    		int _type = LESS;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:511:7: ( '<' )
    	    // ExpressionParserv3.g:511:9: '<'
    	    {
    	        // Consumes one character; "<=", "<<" and "<<=" start the same way.
    	        Match('<'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "LESS"

    // $ANTLR start "GREATER"
    public void mGREATER() // throws RecognitionException [2]
    {
    		int _type = GREATER;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:518:10: ( '>' )
    	    // ExpressionParserv3.g:518:12: '>'
    	    {
    	        // Consumes one character; ">=", ">>" and ">>=" start the same way.
    	        Match('>'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "GREATER"

    // $ANTLR start "LESSEQ"
    public void mLESSEQ() // throws RecognitionException [2]
    {
    		int _type = LESSEQ;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:525:9: ( '<=' )
    	    // ExpressionParserv3.g:525:11: '<='
    	    {
    	        // Two characters; '<' followed by '<' instead belongs to the shift rules.
    	        Match("<="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "LESSEQ"

    // $ANTLR start "GREATEREQ"
    public void mGREATEREQ() // throws RecognitionException [2]
    {
    		int _type = GREATEREQ;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:532:12: ( '>=' )
    	    // ExpressionParserv3.g:532:14: '>='
    	    {
    	        // Two characters; '>' followed by '>' instead belongs to the shift rules.
    	        Match(">="); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "GREATEREQ"

    // $ANTLR start "LEFTSHIFT"
    public void mLEFTSHIFT() // throws RecognitionException [2]
    {
    		int _type = LEFTSHIFT;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:539:12: ( '<<' )
    	    // ExpressionParserv3.g:539:13: '<<'
    	    {
    	        // Two characters; with a trailing '=' the input is LEFTASSIGN instead.
    	        Match("<<"); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "LEFTSHIFT"

    // $ANTLR start "RIGHTSHIFT"
    public void mRIGHTSHIFT() // throws RecognitionException [2]
    {
    		int _type = RIGHTSHIFT;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:546:13: ( '>>' )
    	    // ExpressionParserv3.g:546:15: '>>'
    	    {
    	        // Two characters; with a trailing '=' the input is RIGHTASSIGN instead.
    	        Match(">>"); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "RIGHTSHIFT"

    // $ANTLR start "ADD"
    public void mADD() // throws RecognitionException [2]
    {
    		int _type = ADD;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:553:5: ( '+' )
    	    // ExpressionParserv3.g:553:7: '+'
    	    {
    	        // Consumes one character; "++" and "+=" start the same way.
    	        Match('+'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "ADD"

    // $ANTLR start "SUBTRACT"
    public void mSUBTRACT() // throws RecognitionException [2]
    {
    		int _type = SUBTRACT;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:560:10: ( '-' )
    	    // ExpressionParserv3.g:560:12: '-'
    	    {
    	        // No number rule here accepts a leading sign, so "-5" becomes a SUBTRACT token
    	        // followed by a DECINT token.
    	        Match('-'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "SUBTRACT"

    // $ANTLR start "MULTIPLY"
    public void mMULTIPLY() // throws RecognitionException [2]
    {
    		int _type = MULTIPLY;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:567:10: ( '*' )
    	    // ExpressionParserv3.g:567:12: '*'
    	    {
    	        // Consumes one character; "**", "*=" and "**=" start the same way.
    	        Match('*'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "MULTIPLY"

    // $ANTLR start "DIVIDE"
    public void mDIVIDE() // throws RecognitionException [2]
    {
    		int _type = DIVIDE;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:574:8: ( '/' )
    	    // ExpressionParserv3.g:574:10: '/'
    	    {
    	        // Consumes one character; "/=" starts the same way.
    	        Match('/'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "DIVIDE"

    // $ANTLR start "MODULO"
    public void mMODULO() // throws RecognitionException [2]
    {
    		int _type = MODULO;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:581:8: ( '%' )
    	    // ExpressionParserv3.g:581:10: '%'
    	    {
    	        // Consumes one character; "%=" starts the same way.
    	        Match('%'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "MODULO"

    // $ANTLR start "POWER"
    public void mPOWER() // throws RecognitionException [2]
    {
    		int _type = POWER;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:588:7: ( '**' )
    	    // ExpressionParserv3.g:588:9: '**'
    	    {
    	        // Power is the two-character "**"; adding '=' gives POWASSIGN.
    	        Match("**"); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "POWER"

    // $ANTLR start "LOGICNOT"
    public void mLOGICNOT() // throws RecognitionException [2]
    {
    		int _type = LOGICNOT;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:595:11: ( '!' )
    	    // ExpressionParserv3.g:595:13: '!'
    	    {
    	        // Consumes one character; "!=" starts the same way.
    	        Match('!'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "LOGICNOT"

    // $ANTLR start "BITNOT"
    public void mBITNOT() // throws RecognitionException [2]
    {
    		int _type = BITNOT;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:602:9: ( '~' )
    	    // ExpressionParserv3.g:602:11: '~'
    	    {
    	        // No other rule's text starts with '~'.
    	        Match('~'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "BITNOT"

    // $ANTLR start "INCREMENT"
    public void mINCREMENT() // throws RecognitionException [2]
    {
    		int _type = INCREMENT;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:609:11: ( '++' )
    	    // ExpressionParserv3.g:609:13: '++'
    	    {
    	        // Two characters, so "+++" can split only as INCREMENT then ADD or the reverse,
    	        // depending on the predicted alternatives.
    	        Match("++"); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "INCREMENT"

    // $ANTLR start "DECREMENT"
    public void mDECREMENT() // throws RecognitionException [2]
    {
    		int _type = DECREMENT;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:616:11: ( '--' )
    	    // ExpressionParserv3.g:616:13: '--'
    	    {
    	        // Two characters; "-=" and a single '-' start the same way.
    	        Match("--"); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "DECREMENT"

    // $ANTLR start "LSQBRACKET"
    public void mLSQBRACKET() // throws RecognitionException [2]
    {
    		int _type = LSQBRACKET;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:623:13: ( '[' )
    	    // ExpressionParserv3.g:623:15: '['
    	    {
    	        // Square brackets have no multi-character variants in this lexer.
    	        Match('['); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "LSQBRACKET"

    // $ANTLR start "RSQBRACKET"
    public void mRSQBRACKET() // throws RecognitionException [2]
    {
    		int _type = RSQBRACKET;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:630:13: ( ']' )
    	    // ExpressionParserv3.g:630:15: ']'
    	    {
    	        // Square brackets have no multi-character variants in this lexer.
    	        Match(']'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "RSQBRACKET"

    // $ANTLR start "LPAREN"
    public void mLPAREN() // throws RecognitionException [2]
    {
    		int _type = LPAREN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:637:9: ( '(' )
    	    // ExpressionParserv3.g:637:11: '('
    	    {
    	        // Parentheses have no multi-character variants in this lexer.
    	        Match('('); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "LPAREN"

    // $ANTLR start "RPAREN"
    public void mRPAREN() // throws RecognitionException [2]
    {
    		int _type = RPAREN;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:644:9: ( ')' )
    	    // ExpressionParserv3.g:644:11: ')'
    	    {
    	        // Parentheses have no multi-character variants in this lexer.
    	        Match(')'); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "RPAREN"

    // $ANTLR start "COMMA"
    public void mCOMMA() // throws RecognitionException [2]
    {
    		int _type = COMMA;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:651:8: ( ',' )
    	    // ExpressionParserv3.g:651:10: ','
    	    {
    	        // The comma has no multi-character variant in this lexer.
    	        Match(','); 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "COMMA"

    // $ANTLR start "PI"
    public void mPI() // throws RecognitionException [2]
    {
    		int _type = PI;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:658:5: ( 'pi' )
    	    // ExpressionParserv3.g:658:7: 'pi'
    	    {
    	        // Consumes exactly two letters; if this rule were picked for "pix", the "x" would
    	        // start the next token, so choosing PI over ID happens before this method.
    	        Match("pi"); 
    	      
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "PI"

    // $ANTLR start "BOOL"
    public void mBOOL() // throws RecognitionException [2]
    {
    		int _type = BOOL;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:665:6: ( 'false' | 'true' )
    	    int alt2 = 2;
    	    // LA(1) only peeks at the next character; nothing is consumed until Match runs.
    	    int LA2_0 = input.LA(1);
    	    // Only the first letter is examined: 't' always leads to "true" and 'f' always to
    	    // "false", so input such as "fault" reaching this method would fail inside Match.
    	    if ( (LA2_0 == 'f') ) 	{ alt2 = 1; }
    	    else if ( (LA2_0 == 't') ) 	{ alt2 = 2; }
    	    else 
    	    {
    	        // Thrown when the first character is neither 'f' nor 't'; the numbers 2 and 0
    	        // identify this decision and its state in the exception.
    	        NoViableAltException nvae_d2s0 =
    	            new NoViableAltException("", 2, 0, input);
    	    
    	        throw nvae_d2s0;
    	    }
    	    switch (alt2) 
    	    {
    	        case 1 :
    	            // ExpressionParserv3.g:665:8: 'false'
    	            {
    	                // Both literals are lower case, so "False" or "TRUE" cannot be matched
    	                // here.
    	                Match("false"); 
    	              
    	            }
    	            break;
    	        case 2 :
    	            // ExpressionParserv3.g:665:16: 'true'
    	            {
    	                Match("true"); 
    	              
    	            }
    	            break;
    	
    	    }
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "BOOL"

    // $ANTLR start "ID"
    public void mID() // throws RecognitionException [2]
    {
    		int _type = ID;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:672:4: ( ( 'A' .. 'Z' | '_' | 'a' .. 'z' ) ( 'A' .. 'Z' | '_' | 'a' .. 'z' | '0' .. '9' )* )
    	    // ExpressionParserv3.g:673:3: ( 'A' .. 'Z' | '_' | 'a' .. 'z' ) ( 'A' .. 'Z' | '_' | 'a' .. 'z' | '0' .. '9' )*
    	    {
    	        // The first character must be an ASCII letter or underscore, so a digit cannot
    	        // start an identifier and "9a" does not fit this rule; letters outside A to Z and
    	        // a to z are never accepted.
    	        if ( (input.LA(1) >= 'A' && input.LA(1) <= 'Z') || input.LA(1) == '_' || (input.LA(1) >= 'a' && input.LA(1) <= 'z') ) 
    	        {
    	            	input.Consume();
    	        
    	        }
    	        else 
    	        {
    	            // Recover is called before throwing, so the base lexer's recovery acts on the
    	            // stream before the exception propagates.
    	            MismatchedSetException mse = new MismatchedSetException(null,input);
    	            Recover(mse);
    	            throw mse;}
    	
    	        // ExpressionParserv3.g:674:3: ( 'A' .. 'Z' | '_' | 'a' .. 'z' | '0' .. '9' )*
    	        do 
    	        {
    	            // A value of 2 means stop; it becomes 1 only when the next character can
    	            // continue the identifier.
    	            int alt3 = 2;
    	            int LA3_0 = input.LA(1);
    	            
    	            // After the first character, digits are also allowed. For "speed_2 + 1" the
    	            // loop consumes 's' through '2' and stops at the space.
    	            if ( ((LA3_0 >= '0' && LA3_0 <= '9') || (LA3_0 >= 'A' && LA3_0 <= 'Z') || LA3_0 == '_' || (LA3_0 >= 'a' && LA3_0 <= 'z')) )
    	            {
    	                alt3 = 1;
    	            }
    	            
    	
    	            switch (alt3) 
    			{
    			    case 1 :
    			        // ExpressionParserv3.g:
    			        {
    			            if ( (input.LA(1) >= '0' && input.LA(1) <= '9') || (input.LA(1) >= 'A' && input.LA(1) <= 'Z') || input.LA(1) == '_' || (input.LA(1) >= 'a' && input.LA(1) <= 'z') ) 
    			            {
    			                input.Consume();
    			            
    			            }
    			            else 
    			            {
    			                MismatchedSetException mse = new MismatchedSetException(null,input);
    			                Recover(mse);
    			                throw mse;}
    			
    			
    			        }
    			        break;
    			
    			    default:
    			    	// Leaves the loop as soon as the lookahead is not an identifier character;
    			    	// zero extra characters is fine, so a single letter is a complete
    			    	// identifier.
    			    	goto loop3;
    	            }
    	        } while (true);
    	        
    	        loop3:
    			;	// Stops C# compiler whinging that label 'loop3' has no statements
    		
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "ID"

    // $ANTLR start "DECINT"
    public void mDECINT() // throws RecognitionException [2]
    {
    		int _type = DECINT;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:687:2: ( ( '0' .. '9' )+ )
    	    // ExpressionParserv3.g:688:2: ( '0' .. '9' )+
    	    {
    	        // ExpressionParserv3.g:688:2: ( '0' .. '9' )+
    	        int cnt4 = 0;
    	        // One-or-more loop; cnt4 counts the digits consumed so far so that an empty match
    	        // can be detected.
    	        do 
    	        {
    	            int alt4 = 2;
    	            int LA4_0 = input.LA(1);
    	            
    	            // Only ASCII digits qualify; no sign, separator or suffix is accepted.
    	            if ( ((LA4_0 >= '0' && LA4_0 <= '9')) )
    	            {
    	                alt4 = 1;
    	            }
    	            
    	
    	            switch (alt4) 
    			{
    			    case 1 :
    			        // ExpressionParserv3.g:
    			        {
    			            MatchRange('0', '9'); 
    			        
    			        }
    			        break;
    			
    			    default:
    			    	// The loop may end only after at least one digit. For "42+" it consumes
    			    	// '4' and '2', sees '+' with cnt4 at 2, and exits.
    			    	if ( cnt4 >= 1 ) goto loop4;
    						EarlyExitException eee =
    							new EarlyExitException(4, input);
    						// With no digit at all, EarlyExitException with decision 4 is thrown,
    						// which the ReportError override turns into a located message.
    						throw eee;
    	            }
    	            cnt4++;
    	        } while (true);
    	        
    	        loop4:
    			;	// Stops C# compiler whinging that label 'loop4' has no statements
    		
    	       
    	    }
    	
    	    // No numeric value is computed here, so a digit string of any length becomes a DECINT
    	    // token at this stage.
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "DECINT"

    // $ANTLR start "BININT"
    public void mBININT() // throws RecognitionException [2]
    {
    		int _type = BININT;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:695:2: ( '0b' ( '0' | '1' )+ )
    	    // ExpressionParserv3.g:696:2: '0b' ( '0' | '1' )+
    	    {
    	        // The prefix must be a zero followed by a lower-case 'b'; "0B1" does not fit this
    	        // rule.
    	        Match("0b"); 
    	      
    	        // ExpressionParserv3.g:696:7: ( '0' | '1' )+
    	        int cnt5 = 0;
    	        do 
    	        {
    	            int alt5 = 2;
    	            int LA5_0 = input.LA(1);
    	            
    	            // Only '0' and '1' continue the number. For "0b102" the loop consumes "0b10"
    	            // and stops at '2', which then starts the next token.
    	            if ( ((LA5_0 >= '0' && LA5_0 <= '1')) )
    	            {
    	                alt5 = 1;
    	            }
    	            
    	
    	            switch (alt5) 
    			{
    			    case 1 :
    			        // ExpressionParserv3.g:
    			        {
    			            if ( (input.LA(1) >= '0' && input.LA(1) <= '1') ) 
    			            {
    			                input.Consume();
    			            
    			            }
    			            else 
    			            {
    			                MismatchedSetException mse = new MismatchedSetException(null,input);
    			                Recover(mse);
    			                throw mse;}
    			
    			
    			        }
    			        break;
    			
    			    default:
    			    	// If no binary digit follows "0b", EarlyExitException with decision 5 is
    			    	// thrown instead of producing a token.
    			    	if ( cnt5 >= 1 ) goto loop5;
    						EarlyExitException eee =
    							new EarlyExitException(5, input);
    						throw eee;
    	            }
    	            cnt5++;
    	        } while (true);
    	        
    	        loop5:
    			;	// Stops C# compiler whinging that label 'loop5' has no statements
    		
    	       
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "BININT"

    // $ANTLR start "HEXINT"
    public void mHEXINT() // throws RecognitionException [2]
    {
    		int _type = HEXINT;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:704:2: ( '0x' ( '0' .. '9' | 'a' .. 'f' | 'A' .. 'F' )+ )
    	    // ExpressionParserv3.g:705:2: '0x' ( '0' .. '9' | 'a' .. 'f' | 'A' .. 'F' )+
    	    {
    	        // The prefix must be a zero followed by a lower-case 'x'; "0X1F" does not fit this
    	        // rule.
    	        Match("0x"); 
    	      
    	        // ExpressionParserv3.g:705:7: ( '0' .. '9' | 'a' .. 'f' | 'A' .. 'F' )+
    	        int cnt6 = 0;
    	        do 
    	        {
    	            int alt6 = 2;
    	            int LA6_0 = input.LA(1);
    	            
    	            // Hex digits are accepted in either case. For "0xFFg" the loop consumes "0xFF"
    	            // and stops at 'g'.
    	            if ( ((LA6_0 >= '0' && LA6_0 <= '9') || (LA6_0 >= 'A' && LA6_0 <= 'F') || (LA6_0 >= 'a' && LA6_0 <= 'f')) )
    	            {
    	                alt6 = 1;
    	            }
    	            
    	
    	            switch (alt6) 
    			{
    			    case 1 :
    			        // ExpressionParserv3.g:
    			        {
    			            if ( (input.LA(1) >= '0' && input.LA(1) <= '9') || (input.LA(1) >= 'A' && input.LA(1) <= 'F') || (input.LA(1) >= 'a' && input.LA(1) <= 'f') ) 
    			            {
    			                input.Consume();
    			            
    			            }
    			            else 
    			            {
    			                MismatchedSetException mse = new MismatchedSetException(null,input);
    			                Recover(mse);
    			                throw mse;}
    			
    			
    			        }
    			        break;
    			
    			    default:
    			    	// "0x" with no hex digit after it throws EarlyExitException with decision
    			    	// 6, reported by ReportError one column past the prefix.
    			    	if ( cnt6 >= 1 ) goto loop6;
    						EarlyExitException eee =
    							new EarlyExitException(6, input);
    						throw eee;
    	            }
    	            cnt6++;
    	        } while (true);
    	        
    	        loop6:
    			;	// Stops C# compiler whinging that label 'loop6' has no statements
    		
    	       
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "HEXINT"

    // $ANTLR start "FLOAT"
    public void mFLOAT() // throws RecognitionException [2]
    {
    		int _type = FLOAT;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:712:7: ( ( '0' .. '9' )+ '.' ( '0' .. '9' )* ( EXPONENT )? | '.' ( '0' .. '9' )+ ( EXPONENT )? | ( '0' .. '9' )+ EXPONENT )
    	    int alt13 = 3;
    	    // The three forms are digits with a point and optional fraction and exponent ("3." or
    	    // "3.14e-2"), a leading point with digits and optional exponent (".5"), and digits
    	    // with a required exponent ("6e3"). The returned number picks the form, and each
    	    // branch below checks only its own form.
    	    alt13 = LexerPredict.Float(input);
    	    switch (alt13) 
    	    {
    	        case 1 :
    	            // ExpressionParserv3.g:713:10: ( '0' .. '9' )+ '.' ( '0' .. '9' )* ( EXPONENT )?
    	            {
    	                // ExpressionParserv3.g:713:10: ( '0' .. '9' )+
    	                int cnt7 = 0;
    	                do 
    	                {
    	                    int alt7 = 2;
    	                    int LA7_0 = input.LA(1);
    	                    
    	                    if ( ((LA7_0 >= '0' && LA7_0 <= '9')) )
    	                    {
    	                        alt7 = 1;
    	                    }
    	                    
    	
    	                    switch (alt7) 
    				{
    				    case 1 :
    				        // ExpressionParserv3.g:
    				        {
    				            MatchRange('0', '9'); 
    				        
    				        }
    				        break;
    				
    				    default:
    				    	// At least one digit must precede the point in the first form; zero
    				    	// digits throws EarlyExitException with decision 7.
    				    	if ( cnt7 >= 1 ) goto loop7;
    							EarlyExitException eee =
    								new EarlyExitException(7, input);
    							throw eee;
    		            }
    		            cnt7++;
    		        } while (true);
    		        
    		        loop7:
    				;	// Stops C# compiler whinging that label 'loop7' has no statements
    			
    		        // The point is required in this form, while the digits after it may be absent,
    		        // so "3." is a complete FLOAT.
    		        Match('.'); 
    		        // ExpressionParserv3.g:713:24: ( '0' .. '9' )*
    		        do 
    		        {
    		            int alt8 = 2;
    		            int LA8_0 = input.LA(1);
    		            
    		            if ( ((LA8_0 >= '0' && LA8_0 <= '9')) )
    		            {
    		                alt8 = 1;
    		            }
    		            
    		
    		            switch (alt8) 
    				{
    				    case 1 :
    				        // ExpressionParserv3.g:
    				        {
    				            MatchRange('0', '9'); 
    				        
    				        }
    				        break;
    				
    				    default:
    				    	// Zero fraction digits is allowed, so this loop can end without
    				    	// consuming anything.
    				    	goto loop8;
    		            }
    		        } while (true);
    		        
    		        loop8:
    				;	// Stops C# compiler whinging that label 'loop8' has no statements
    			
    		        // ExpressionParserv3.g:713:36: ( EXPONENT )?
    		        int alt9 = 2;
    		        int LA9_0 = input.LA(1);
    		        
    		        // Seeing 'e' or 'E' alone commits to an exponent, so "1.5e" followed by a
    		        // non-digit throws inside mEXPONENT rather than ending the number before the
    		        // 'e'.
    		        if ( (LA9_0 == 'E' || LA9_0 == 'e') )
    		        {
    		            alt9 = 1;
    		        }
    		        switch (alt9) 
    		        {
    		            case 1 :
    		                // ExpressionParserv3.g:
    		                {
    		                    mEXPONENT(); 
    		                
    		                }
    		                break;
    		
    		        }
    		
    		       
    		    }
    		    break;
    		case 2 :
    		    // ExpressionParserv3.g:714:10: '.' ( '0' .. '9' )+ ( EXPONENT )?
    		    {
    		        // The second form starts at the point and needs at least one digit after it.
    		        Match('.'); 
    		        // ExpressionParserv3.g:714:14: ( '0' .. '9' )+
    		        int cnt10 = 0;
    		        do 
    		        {
    		            int alt10 = 2;
    		            int LA10_0 = input.LA(1);
    		            
    		            if ( ((LA10_0 >= '0' && LA10_0 <= '9')) )
    		            {
    		                alt10 = 1;
    		            }
    		            
    		
    		            switch (alt10) 
    				{
    				    case 1 :
    				        // ExpressionParserv3.g:
    				        {
    				            MatchRange('0', '9'); 
    				        
    				        }
    				        break;
    				
    				    default:
    				    	// A lone "." with no digit after it ends here with EarlyExitException
    				    	// with decision 10.
    				    	if ( cnt10 >= 1 ) goto loop10;
    							EarlyExitException eee =
    								new EarlyExitException(10, input);
    							throw eee;
    		            }
    		            cnt10++;
    		        } while (true);
    		        
    		        loop10:
    				;	// Stops C# compiler whinging that label 'loop10' has no statements
    			
    		        // ExpressionParserv3.g:714:26: ( EXPONENT )?
    		        int alt11 = 2;
    		        int LA11_0 = input.LA(1);
    		        
    		        // Same single-character lookahead as in the first form: an 'e' after ".5"
    		        // commits to an exponent.
    		        if ( (LA11_0 == 'E' || LA11_0 == 'e') )
    		        {
    		            alt11 = 1;
    		        }
    		        switch (alt11) 
    		        {
    		            case 1 :
    		                // ExpressionParserv3.g:
    		                {
    		                    mEXPONENT(); 
    		                
    		                }
    		                break;
    		
    		        }
    		
    		       
    		    }
    		    break;
    		case 3 :
    		    // ExpressionParserv3.g:715:10: ( '0' .. '9' )+ EXPONENT
    		    {
    		        // ExpressionParserv3.g:715:10: ( '0' .. '9' )+
    		        int cnt12 = 0;
    		        do 
    		        {
    		            int alt12 = 2;
    		            int LA12_0 = input.LA(1);
    		            
    		            if ( ((LA12_0 >= '0' && LA12_0 <= '9')) )
    		            {
    		                alt12 = 1;
    		            }
    		            
    		
    		            switch (alt12) 
    				{
    				    case 1 :
    				        // ExpressionParserv3.g:
    				        {
    				            MatchRange('0', '9'); 
    				        
    				        }
    				        break;
    				
    				    default:
    				    	// The leading digits of the third form must be non-empty, otherwise
    				    	// EarlyExitException with decision 12 is thrown.
    				    	if ( cnt12 >= 1 ) goto loop12;
    							EarlyExitException eee =
    								new EarlyExitException(12, input);
    							throw eee;
    		            }
    		            cnt12++;
    		        } while (true);
    		        
    		        loop12:
    				;	// Stops C# compiler whinging that label 'loop12' has no statements
    			
    		        // In this form the exponent is required and is called without a lookahead
    		        // check; if the next character is not 'e' or 'E', mEXPONENT throws a
    		        // MismatchedSetException.
    		        mEXPONENT(); 
    		       
    		    }
    		    break;
    	
    	    }
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "FLOAT"

    // $ANTLR start "WS"
    public void mWS() // throws RecognitionException [2]
    {
    		int _type = WS;
    		int _channel = DefaultTokenChannel;
    	
    	    // ExpressionParserv3.g:723:9: ( ' ' | '\\t' | '\\n' | '\\r' )
    	    // ExpressionParserv3.g:
    	    {
    	        // The range from tab to line feed covers exactly those two characters, and
    	        // carriage return and space are tested separately. Only one character is consumed,
    	        // so three spaces yield three WS tokens.
    	        if ( (input.LA(1) >= '\t' && input.LA(1) <= '\n') || input.LA(1) == '\r' || input.LA(1) == ' ' ) 
    	        {
    	            input.Consume();
    	        
    	        }
    	        else 
    	        {
    	            MismatchedSetException mse = new MismatchedSetException(null,input);
    	            Recover(mse);
    	            throw mse;}
    	
    	        // The hidden channel keeps these tokens out of a token stream that reads the
    	        // default channel while still passing them on.
    	        _channel=Hidden; 
    	    
    	    }
    	
    	    state.type = _type;
    	    state.channel = _channel;
    	}
     
    // $ANTLR end "WS"

    // $ANTLR start "EXPONENT"
    public void mEXPONENT() // throws RecognitionException [2]
    {
    	    // ExpressionParserv3.g:739:2: ( ( 'e' | 'E' ) ( '+' | '-' )? ( '0' .. '9' )+ )
    	    // ExpressionParserv3.g:740:2: ( 'e' | 'E' ) ( '+' | '-' )? ( '0' .. '9' )+
    	    {
    	        // No _type or _channel locals are set in this method and state is never written,
    	        // so the exponent text becomes part of the FLOAT token that called it.
    	        if ( input.LA(1) == 'E' || input.LA(1) == 'e' ) 
    	        {
    	            input.Consume();
    	        
    	        }
    	        else 
    	        {
    	            MismatchedSetException mse = new MismatchedSetException(null,input);
    	            Recover(mse);
    	            throw mse;}
    	
    	        // ExpressionParserv3.g:740:13: ( '+' | '-' )?
    	        int alt14 = 2;
    	        int LA14_0 = input.LA(1);
    	        
    	        // An optional sign; "2e-3" and "2e+3" both fit, and without a sign the digits
    	        // follow the 'e' directly.
    	        if ( (LA14_0 == '+' || LA14_0 == '-') )
    	        {
    	            alt14 = 1;
    	        }
    	        switch (alt14) 
    	        {
    	            case 1 :
    	                // ExpressionParserv3.g:
    	                {
    	                    if ( input.LA(1) == '+' || input.LA(1) == '-' ) 
    	                    {
    	                        input.Consume();
    	                    
    	                    }
    	                    else 
    	                    {
    	                        MismatchedSetException mse = new MismatchedSetException(null,input);
    	                        Recover(mse);
    	                        throw mse;}
    	
    	
    	                }
    	                break;
    	
    	        }
    	
    	        // ExpressionParserv3.g:740:33: ( '0' .. '9' )+
    	        int cnt15 = 0;
    	        // At least one exponent digit is required; "1e+" with nothing after the sign
    	        // throws EarlyExitException with decision 15.
    	        do 
    	        {
    	            int alt15 = 2;
    	            int LA15_0 = input.LA(1);
    	            
    	            if ( ((LA15_0 >= '0' && LA15_0 <= '9')) )
    	            {
    	                alt15 = 1;
    	            }
    	            
    	
    	            switch (alt15) 
    			{
    			    case 1 :
    			        // ExpressionParserv3.g:
    			        {
    			            MatchRange('0', '9'); 
    			        
    			        }
    			        break;
    			
    			    default:
    			    	if ( cnt15 >= 1 ) goto loop15;
    						EarlyExitException eee =
    							new EarlyExitException(15, input);
    						throw eee;
    	            }
    	            cnt15++;
    	        } while (true);
    	        
    	        loop15:
    			;	// Stops C# compiler whinging that label 'loop15' has no statements
    		
    	    
    	    }
    	}
     
    // $ANTLR end "EXPONENT"

    // $ANTLR start "INVALID"
    public void mINVALID() // throws RecognitionException [2]
    {
    		int _type = INVALID;
    		int _channel = DefaultTokenChannel;
    	
    		// ExpressionParserv3.g:747:2: ( . )
    		// ExpressionParserv3.g:748:4: .
    		{
    			// MatchAny consumes exactly one character, whatever it is, so each bad character
    			// becomes its own token and lexing can continue after it.
    			MatchAny(); 
    	
    			// put invalid char on 'error stream'
    			String invalidChar = CharStream.Substring(0, (this.Input.Count - 1));
    			// The token began at the character just consumed, so Text[0] is that character,
    			// and CharIndex minus one is its zero-based index, which ReportInvalidChar turns
    			// into a one-based position.
    			ReportInvalidChar(this.Text[0], CharIndex - 1);
    		
    		    // Channel 99 is neither the default nor the hidden channel, so a token stream
    		    // reading the default channel skips this token; the message has already been added
    		    // to the error list.
    		    _channel = 99;
    		}
    	
    		state.type = _type;
    		state.channel = _channel;
    	}
     
    // $ANTLR end "INVALID"

    override public void mTokens() // throws RecognitionException 
    {
        // ExpressionParserv3.g:1:8: ( KEYWORD | ASSIGN | POWASSIGN | MULASSIGN | DIVASSIGN | MODASSIGN | ADDASSIGN | SUBASSIGN | LEFTASSIGN | RIGHTASSIGN | ANDASSIGN | ORASSIGN | XORASSIGN | QMARK | COLON | LOGICOR | LOGICAND | BITOR | BITXOR | BITAND | EQUAL | NOTEQUAL | LESS | GREATER | LESSEQ | GREATEREQ | LEFTSHIFT | RIGHTSHIFT | ADD | SUBTRACT | MULTIPLY | DIVIDE | MODULO | POWER | LOGICNOT | BITNOT | INCREMENT | DECREMENT | LSQBRACKET | RSQBRACKET | LPAREN | RPAREN | COMMA | PI | BOOL | ID | DECINT | BININT | HEXINT | FLOAT | WS | INVALID )
        int alt16 = 52;
        // One prediction call per token picks among the 52 alternatives. The case numbers follow
        // the order of the alternatives in the comment above, so reordering or renumbering the
        // cases would change which rule runs for a given prediction.
        alt16 = LexerPredict.Tokens(input);
        switch (alt16) 
        {
            case 1 :
                // ExpressionParserv3.g:1:10: KEYWORD
                {
                    // KEYWORD and ID both accept lower-case letters, so whether a word such as
                    // "sin" or "sine" reaches this case or the ID case depends only on the number
                    // returned above.
                    mKEYWORD(); 
                
                }
                break;
            case 2 :
                // ExpressionParserv3.g:1:18: ASSIGN
                {
                    // ASSIGN and EQUAL both start with '=', and each method consumes a fixed
                    // length, so the prediction settles whether "==" becomes one token.
                    mASSIGN(); 
                
                }
                break;
            case 3 :
                // ExpressionParserv3.g:1:25: POWASSIGN
                {
                    // The three-character operator; the prediction must prefer it over POWER or
                    // MULTIPLY for "**=" to become one token.
                    mPOWASSIGN(); 
                
                }
                break;
            case 4 :
                // ExpressionParserv3.g:1:35: MULASSIGN
                {
                    mMULASSIGN(); 
                
                }
                break;
            case 5 :
                // ExpressionParserv3.g:1:45: DIVASSIGN
                {
                    mDIVASSIGN(); 
                
                }
                break;
            case 6 :
                // ExpressionParserv3.g:1:55: MODASSIGN
                {
                    mMODASSIGN(); 
                
                }
                break;
            case 7 :
                // ExpressionParserv3.g:1:65: ADDASSIGN
                {
                    mADDASSIGN(); 
                
                }
                break;
            case 8 :
                // ExpressionParserv3.g:1:75: SUBASSIGN
                {
                    mSUBASSIGN(); 
                
                }
                break;
            case 9 :
                // ExpressionParserv3.g:1:85: LEFTASSIGN
                {
                    // Like the other three-character assignments, this only matches when all of
                    // "<<=" is present, otherwise Match throws.
                    mLEFTASSIGN(); 
                
                }
                break;
            case 10 :
                // ExpressionParserv3.g:1:96: RIGHTASSIGN
                {
                    mRIGHTASSIGN(); 
                
                }
                break;
            case 11 :
                // ExpressionParserv3.g:1:108: ANDASSIGN
                {
                    mANDASSIGN(); 
                
                }
                break;
            case 12 :
                // ExpressionParserv3.g:1:118: ORASSIGN
                {
                    mORASSIGN(); 
                
                }
                break;
            case 13 :
                // ExpressionParserv3.g:1:127: XORASSIGN
                {
                    mXORASSIGN(); 
                
                }
                break;
            case 14 :
                // ExpressionParserv3.g:1:137: QMARK
                {
                    mQMARK(); 
                
                }
                break;
            case 15 :
                // ExpressionParserv3.g:1:143: COLON
                {
                    mCOLON(); 
                
                }
                break;
            case 16 :
                // ExpressionParserv3.g:1:149: LOGICOR
                {
                    mLOGICOR(); 
                
                }
                break;
            case 17 :
                // ExpressionParserv3.g:1:157: LOGICAND
                {
                    mLOGICAND(); 
                
                }
                break;
            case 18 :
                // ExpressionParserv3.g:1:166: BITOR
                {
                    mBITOR(); 
                
                }
                break;
            case 19 :
                // ExpressionParserv3.g:1:172: BITXOR
                {
                    mBITXOR(); 
                
                }
                break;
            case 20 :
                // ExpressionParserv3.g:1:179: BITAND
                {
                    mBITAND(); 
                
                }
                break;
            case 21 :
                // ExpressionParserv3.g:1:186: EQUAL
                {
                    mEQUAL(); 
                
                }
                break;
            case 22 :
                // ExpressionParserv3.g:1:192: NOTEQUAL
                {
                    mNOTEQUAL(); 
                
                }
                break;
            case 23 :
                // ExpressionParserv3.g:1:201: LESS
                {
                    mLESS(); 
                
                }
                break;
            case 24 :
                // ExpressionParserv3.g:1:206: GREATER
                {
                    mGREATER(); 
                
                }
                break;
            case 25 :
                // ExpressionParserv3.g:1:214: LESSEQ
                {
                    mLESSEQ(); 
                
                }
                break;
            case 26 :
                // ExpressionParserv3.g:1:221: GREATEREQ
                {
                    mGREATEREQ(); 
                
                }
                break;
            case 27 :
                // ExpressionParserv3.g:1:231: LEFTSHIFT
                {
                    mLEFTSHIFT(); 
                
                }
                break;
            case 28 :
                // ExpressionParserv3.g:1:241: RIGHTSHIFT
                {
                    mRIGHTSHIFT(); 
                
                }
                break;
            case 29 :
                // ExpressionParserv3.g:1:252: ADD
                {
                    mADD(); 
                
                }
                break;
            case 30 :
                // ExpressionParserv3.g:1:256: SUBTRACT
                {
                    mSUBTRACT(); 
                
                }
                break;
            case 31 :
                // ExpressionParserv3.g:1:265: MULTIPLY
                {
                    mMULTIPLY(); 
                
                }
                break;
            case 32 :
                // ExpressionParserv3.g:1:274: DIVIDE
                {
                    mDIVIDE(); 
                
                }
                break;
            case 33 :
                // ExpressionParserv3.g:1:281: MODULO
                {
                    mMODULO(); 
                
                }
                break;
            case 34 :
                // ExpressionParserv3.g:1:288: POWER
                {
                    // POWER and MULTIPLY both start with '*'; a MULTIPLY chosen for "**" would
                    // give two MULTIPLY tokens.
                    mPOWER(); 
                
                }
                break;
            case 35 :
                // ExpressionParserv3.g:1:294: LOGICNOT
                {
                    mLOGICNOT(); 
                
                }
                break;
            case 36 :
                // ExpressionParserv3.g:1:303: BITNOT
                {
                    mBITNOT(); 
                
                }
                break;
            case 37 :
                // ExpressionParserv3.g:1:310: INCREMENT
                {
                    mINCREMENT(); 
                
                }
                break;
            case 38 :
                // ExpressionParserv3.g:1:320: DECREMENT
                {
                    mDECREMENT(); 
                
                }
                break;
            case 39 :
                // ExpressionParserv3.g:1:330: LSQBRACKET
                {
                    mLSQBRACKET(); 
                
                }
                break;
            case 40 :
                // ExpressionParserv3.g:1:341: RSQBRACKET
                {
                    mRSQBRACKET(); 
                
                }
                break;
            case 41 :
                // ExpressionParserv3.g:1:352: LPAREN
                {
                    mLPAREN(); 
                
                }
                break;
            case 42 :
                // ExpressionParserv3.g:1:359: RPAREN
                {
                    mRPAREN(); 
                
                }
                break;
            case 43 :
                // ExpressionParserv3.g:1:366: COMMA
                {
                    mCOMMA(); 
                
                }
                break;
            case 44 :
                // ExpressionParserv3.g:1:372: PI
                {
                    // "pi" also fits the ID pattern, so a name such as "pivot" depends on the
                    // prediction choosing ID here instead.
                    mPI(); 
                
                }
                break;
            case 45 :
                // ExpressionParserv3.g:1:375: BOOL
                {
                    // BOOL competes with KEYWORD for words beginning with 'f' or 't', such as
                    // 'fault', 'tan' and 'true', and with ID for any longer word.
                    mBOOL(); 
                
                }
                break;
            case 46 :
                // ExpressionParserv3.g:1:380: ID
                {
                    // Any identifier text the prediction does not send to KEYWORD, PI or BOOL is
                    // handled here.
                    mID(); 
                
                }
                break;
            case 47 :
                // ExpressionParserv3.g:1:383: DECINT
                {
                    // DECINT, BININT, HEXINT and FLOAT can all start with a digit, so "0", "0b1",
                    // "0x1" and "0.5" are told apart only by the prediction.
                    mDECINT(); 
                
                }
                break;
            case 48 :
                // ExpressionParserv3.g:1:390: BININT
                {
                    mBININT(); 
                
                }
                break;
            case 49 :
                // ExpressionParserv3.g:1:397: HEXINT
                {
                    mHEXINT(); 
                
                }
                break;
            case 50 :
                // ExpressionParserv3.g:1:404: FLOAT
                {
                    mFLOAT(); 
                
                }
                break;
            case 51 :
                // ExpressionParserv3.g:1:410: WS
                {
                    // Each call yields one whitespace character on the hidden channel.
                    mWS(); 
                
                }
                break;
            case 52 :
                // ExpressionParserv3.g:1:413: INVALID
                {
                    // The last alternative, whose method accepts any single character and records
                    // an error message for it.
                    mINVALID(); 
                
                }
                break;
        
        }
    
    }


}
}

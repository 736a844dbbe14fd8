// $ANTLR 3.2 Sep 23, 2009 12:02:23 ExpressionParserv3.g 2017-03-08 13:35:55

// The variable 'variable' is assigned but its value is never used.
#pragma warning disable 168, 219
// Unreachable code detected.
#pragma warning disable 162


using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NationalInstruments;
using NationalInstruments.VeriStand;
using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.Data;


using Antlr.Runtime;
using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;
using Stack 		= Antlr.Runtime.Collections.StackList;

using IDictionary	= System.Collections.IDictionary;
using Hashtable 	= System.Collections.Hashtable;

namespace  NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ExpressionParser 
{
using Antlr.Runtime;
using Antlr.Runtime.Tree;

/// <summary>
/// Recursive-descent parser over a token stream for the sequence expression language. Each rule
/// method handles one precedence level and produces two results at once: an ANTLR tree built
/// through adaptor and, when not backtracking, operators, literals and operands written into the
/// Expression object passed in. Recognition errors do not leave a rule. They become readable
/// messages in errors, which the caller inspects through Valid and Errors after calling
/// toplevelExpression.
/// </summary>
internal class ExpressionParserv3Parser : Parser
{
    /// <summary>
    /// Display names indexed by token type. Each constant below equals the index of its own name
    /// here; for example ADD is 32 and tokenNames[32] is "ADD". The first four entries are the
    /// runtime's reserved types. ConvertTokenTypeToFriendlyString and the TokenNames override both
    /// read this table, so an entry cannot move unless the matching constant is renumbered too.
    /// </summary>
    public static readonly string[] tokenNames = new string[] {
        "<invalid>", "<EOR>", "<DOWN>", "<UP>", "ID", "ASSIGN", "POWASSIGN", "MULASSIGN", "DIVASSIGN", "MODASSIGN", "ADDASSIGN", "SUBASSIGN", "LEFTASSIGN", "RIGHTASSIGN", "ANDASSIGN", "ORASSIGN", "XORASSIGN", "QMARK", "COLON", "LOGICOR", "LOGICAND", "BITOR", "BITXOR", "BITAND", "EQUAL", "NOTEQUAL", "LESS", "GREATER", "LESSEQ", "GREATEREQ", "LEFTSHIFT", "RIGHTSHIFT", "ADD", "SUBTRACT", "MULTIPLY", "DIVIDE", "MODULO", "BITNOT", "LOGICNOT", "POWER", "INCREMENT", "DECREMENT", "DECINT", "BININT", "HEXINT", "FLOAT", "BOOL", "PI", "LPAREN", "RPAREN", "LSQBRACKET", "RSQBRACKET", "KEYWORD", "COMMA", "EXPONENT", "WS", "INVALID"
    };
    /// <summary>
    /// Token type numbers. Several lookahead tests compare ranges rather than single values, for
    /// example ASSIGN through MODULO (5 to 36), BITNOT through LOGICNOT (37 to 38) and INCREMENT
    /// through LPAREN (40 to 48). These values must therefore stay contiguous in the order of
    /// tokenNames, or those tests will accept or reject the wrong tokens.
    /// </summary>
    public const int ADD = 32;
    public const int QMARK = 17;
    public const int LOGICNOT = 38;
    public const int LOGICAND = 20;
    public const int KEYWORD = 52;
    public const int MODASSIGN = 9;
    public const int DECREMENT = 41;
    public const int XORASSIGN = 16;
    public const int LOGICOR = 19;
    /// <summary>
    /// Type 4, the first non-reserved type. Every rule that can begin an operand accepts it, and
    /// the token after it decides whether it is a plain name, an indexed element or a call.
    /// </summary>
    public const int ID = 4;
    public const int ANDASSIGN = 14;
    public const int LESSEQ = 28;
    public const int HEXINT = 44;
    /// <summary>
    /// Sits between RPAREN (49) and RSQBRACKET (51). As a result, exponentialExpr's range test
    /// RPAREN..RSQBRACKET after an ID also lets an indexed name take the prefix and postfix path
    /// down to arrayIdx.
    /// </summary>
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
    public const int INVALID = 56;
    public const int ORASSIGN = 15;
    public const int SUBTRACT = 33;
    public const int DIVIDE = 35;
    public const int GREATEREQ = 29;
    public const int BITOR = 21;
    public const int DECINT = 42;
    public const int RIGHTASSIGN = 13;
    public const int WS = 55;
    /// <summary>
    /// Negative, so it lies outside the tokenNames table. ConvertTokenTypeToFriendlyString maps any
    /// negative type to the name EOF instead of indexing the table.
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
    /// EXPONENT, WS and INVALID (54 to 56) are matched by no rule in this parser. INVALID at 56 is
    /// the last index of tokenNames.
    /// </summary>
    public const int EXPONENT = 54;
    public const int SUBASSIGN = 11;
    public const int DIVASSIGN = 8;


        /// <summary>
        /// Creates a parser with its own fresh RecognizerSharedState, which holds the backtracking
        /// depth, the failed flag and the follow stack that every rule below reads and updates.
        /// </summary>
        public ExpressionParserv3Parser(ITokenStream input)
    		: this(input, new RecognizerSharedState()) {
        }

        /// <summary>
        /// Lets the caller supply the shared state. The rules expect it to start with backtracking
        /// at zero; otherwise every tree-building step and every Expression action is skipped.
        /// </summary>
        public ExpressionParserv3Parser(ITokenStream input, RecognizerSharedState state)
    		: base(input, state) {

        }
        

    /// <summary>
    /// Factory for every tree node the rules create; CommonTreeAdaptor unless replaced. Each rule
    /// reads this field directly, so a replacement has to be in place before toplevelExpression is
    /// called.
    /// </summary>
    protected ITreeAdaptor adaptor = new CommonTreeAdaptor();
    public ITreeAdaptor TreeAdaptor
    {
    	get { return this.adaptor; }
        set { this.adaptor = value; }
    }

    /// <summary>
    /// Used by the runtime when it turns token types into text. Returns the shared static table
    /// itself rather than a copy.
    /// </summary>
    public override string[] TokenNames {
		get { return ExpressionParserv3Parser.tokenNames; }
    }

    /// <summary>
    /// Name of the grammar this parser implements, exposed through the runtime's Parser API.
    /// </summary>
    public override string GrammarFileName {
		get { return "ExpressionParserv3.g"; }
    }


    /// <summary>
    /// Messages gathered during parsing. There is one for each recognition exception passed to
    /// ReportError, plus one for each assignment whose target is not a name or indexed element.
    /// Nothing shown here clears the list, so an instance that parses twice keeps the messages from
    /// its first parse.
    /// </summary>
    private List<string> errors = new List<string>();

    /// <summary>
    /// True when the input has passed validation.
    /// </summary>
    public bool Valid
    {
        // Derived, not stored: the input counts as valid exactly while errors is empty. It is
        // therefore true before any parse, and it turns false on the first message, including the
        // non-lvalue message that assignmentExpr adds without any exception.
        get { return errors.Count == 0; }
    }

    /// <summary>
    /// When invalid, the list of reasons.
    /// </summary>
    public List<string> Errors
    {
        // Returns the live list, not a copy, so anything a caller adds or removes also changes
        // Valid.
        get { return errors; }
    }

    /// <summary>
    /// Called by each rule's catch block and by the runtime's own single-token recovery inside
    /// Match. The base implementation runs first. After that, exactly one message is appended per
    /// call, using a resource format chosen by exception type. The arguments are the offending
    /// text, the expected token name where known, a 1-based character position and, last, the token
    /// stream for context.
    /// </summary>
    public override void ReportError(RecognitionException e)
    {
        // call the base class implementation
        base.ReportError(e);
        
        // error cases
        if (e is MismatchedTokenException)
        {
            // A mismatch means one specific token type was required, and
            // ConvertTokenTypeToFriendlyString lets the message name it in words. A negative
            // position is replaced by the stream's token count. Otherwise the 0-based column is
            // made 1-based, so column 4 is reported as 5.
            MismatchedTokenException mte = e as MismatchedTokenException;
            errors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.MismatchedTokenException,
                mte.Token.Text, ConvertTokenTypeToFriendlyString(mte.Expecting), 
                mte.CharPositionInLine < 0 ? Input.Count : mte.CharPositionInLine + 1, Input));
        }
        else if (e is NoViableAltException)
        {
            NoViableAltException nvae = e as NoViableAltException;
            // When the exception carries a negative position, the stream's token count stands in
            // for it. The +1 in the message below then makes the position 1-based like the other
            // messages.
            int errorPosition = nvae.CharPositionInLine < 0 ? Input.Count : nvae.CharPositionInLine;
            // Takes the text from the error position to the end. Math.Min clamps the start, so a
            // position past the end yields an empty remainder instead of throwing. For stream text
            // "a b c" and a failure at offset 2, this gives "b c" and the message reports position
            // 3. With a negative position the remainder is empty.
            string input = nvae.CharPositionInLine < 0 ? string.Empty : Input.ToString().Substring(Math.Min(errorPosition, Input.ToString().Length));
            errors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                Properties.Resources.NoViableAltException, input, errorPosition + 1, Input));
        }
        else if (e is UnwantedTokenException)
        {
            // An extra token that single-token deletion skipped over. Only its text and its
            // 1-based column are reported, with no expected type.
            UnwantedTokenException ute = e as UnwantedTokenException;
            errors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                Properties.Resources.UnwantedTokenException, ute.Token.Text, ute.CharPositionInLine + 1, Input));
        }
        else
        {
            // Any other RecognitionException subtype gets a fixed, non-localized message built
            // from the exception's type name instead of a resource string.
            errors.Add("Unhandled " + e.GetType().Name + " in Parser while parsing " + Input);
        }
    }

    /// <summary>
    /// Turns a token type into a user-facing name. Negative types become "EOF"; other types are
    /// looked up in tokenNames. That name, prefixed with "TOKEN_", is then looked up in the
    /// resources. ResourceManager.GetString returns null for a missing key, and null or empty falls
    /// back to the raw name. Type 49 gives "RPAREN", "TOKEN_RPAREN" is tried, and "RPAREN" is
    /// returned if that resource is absent. Types must lie between 0 and 56, the table's last
    /// index.
    /// </summary>
    public static string ConvertTokenTypeToFriendlyString(int tokenType)
    {
        string keystr;
        if (tokenType < 0)
           keystr = "EOF";
        else
           keystr = ExpressionParserv3Parser.tokenNames[tokenType];
        string result = Properties.Resources.ResourceManager.GetString("TOKEN_" + keystr);
        return string.IsNullOrEmpty(result) ? keystr : result;
    }

    // $ANTLR start "toplevelExpression"
    // ExpressionParserv3.g:98:1: toplevelExpression[Expression expr] : ( expression[null] )? EOF ;
    public ExpressionParserv3Parser.toplevelExpression_return toplevelExpression(Expression expr) // throws RecognitionException [1]
    {   
        // Entry rule. expr receives the whole parsed expression and has to be non-null whenever
        // the input is non-empty, because the actions write into it. The expression is optional:
        // input holding only EOF succeeds and leaves expr untouched. EOF must follow the
        // expression, and any leftover token is reported through Match's recovery. The returned
        // tree holds the expression's tree followed by an EOF node.
        ExpressionParserv3Parser.toplevelExpression_return retval = new ExpressionParserv3Parser.toplevelExpression_return();
        // Start and Stop bracket the tokens this rule consumed. Start is the first lookahead
        // token. Stop, set after matching, is the last token actually consumed (LT(-1)), and
        // SetTokenBoundaries stamps that span onto the tree.
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken EOF2 = null;
        ExpressionParserv3Parser.expression_return expression1 = default(ExpressionParserv3Parser.expression_return);


        object EOF2_tree=null;

        try 
    	{
            // ExpressionParserv3.g:99:2: ( ( expression[null] )? EOF )
            // ExpressionParserv3.g:99:4: ( expression[null] )? EOF
            {
            	// A nil root acts as a list holder for children. RulePostProcessing later replaces
            	// it with its child when there is exactly one.
            	root_0 = (object)adaptor.GetNilNode();

            	// ExpressionParserv3.g:99:4: ( expression[null] )?
            	int alt1 = 2;
            	int LA1_0 = input.LA(1);

            	// The expression is entered only when the next token can begin one. Those tokens
            	// are ID, SUBTRACT, BITNOT or LOGICNOT, INCREMENT through LPAREN (increment and
            	// decrement, every literal kind, PI and LPAREN), or KEYWORD. A leading ADD, for
            	// example, skips the expression and then fails the EOF match.
            	if ( (LA1_0 == ID || LA1_0 == SUBTRACT || (LA1_0 >= BITNOT && LA1_0 <= LOGICNOT) || (LA1_0 >= INCREMENT && LA1_0 <= LPAREN) || LA1_0 == KEYWORD) )
            	{
            	    alt1 = 1;
            	}
            	switch (alt1) 
            	{
            	    case 1 :
            	        // ExpressionParserv3.g:0:0: expression[null]
            	        {
            	        	// PushFollow records what may come after the call, so that recovery
            	        	// inside the callee knows where to stop skipping. The decrement right
            	        	// after the call pops it. That decrement runs before the failed check,
            	        	// which keeps the stack balanced on every path.
            	        	PushFollow(FOLLOW_expression_in_toplevelExpression74);
            	        	expression1 = expression(expr);
            	        	state.followingStackPointer--;
            	        	// state.failed is only set while backtracking. Returning at once
            	        	// abandons the attempt without building anything.
            	        	if (state.failed) return retval;
            	        	// Tree building is skipped whenever backtracking is above zero,
            	        	// because a speculative parse is rewound and its nodes would be
            	        	// discarded.
            	        	if ( (state.backtracking == 0) ) adaptor.AddChild(root_0, expression1.Tree);

            	        }
            	        break;

            	}

            	// Requires end of input. If another token is here, Match's recovery reports it
            	// through ReportError as an unwanted or mismatched token, so trailing input after
            	// a complete expression makes the parse invalid.
            	EOF2=(IToken)Match(input,EOF,FOLLOW_EOF_in_toplevelExpression78); if (state.failed) return retval;
            	if ( state.backtracking == 0 )
            	{EOF2_tree = (object)adaptor.Create(EOF2);
            		adaptor.AddChild(root_0, EOF2_tree);
            	}

            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            // Every rule ends with this same handler. The message is recorded in errors, Recover
            // skips tokens until it reaches one that can follow the active rules, and an error
            // node spanning the bad tokens replaces the tree. The exception does not propagate, so
            // the calling rule carries on, and one mistake may produce more than one message.
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        // Always returned, even after an error. Callers tell success from failure through Valid
        // and Errors, not through this value.
        return retval;
    }
    // $ANTLR end "toplevelExpression"

    public class toplevelExpression_return : ParserRuleReturnScope
    {
        /// <summary>
        /// Holds the rule's tree. Each *_return class below has the same shape, so Tree can be
        /// stored per rule while the runtime sees a ParserRuleReturnScope.
        /// </summary>
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "expression"
    // ExpressionParserv3.g:102:1: expression[Expression expr] : assignmentExpr[expr] ;
    public ExpressionParserv3Parser.expression_return expression(Expression expr) // throws RecognitionException [1]
    {   
        // Gives every nested context one entry point for a complete expression, including
        // assignment. Parentheses, array indices, the middle of a ternary and call arguments all
        // call this rule.
        ExpressionParserv3Parser.expression_return retval = new ExpressionParserv3Parser.expression_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        ExpressionParserv3Parser.assignmentExpr_return assignmentExpr3 = default(ExpressionParserv3Parser.assignmentExpr_return);



        try 
    	{
            // ExpressionParserv3.g:103:2: ( assignmentExpr[expr] )
            // ExpressionParserv3.g:103:4: assignmentExpr[expr]
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_assignmentExpr_in_expression90);
            	// expr is forwarded unchanged, so whatever assignmentExpr writes lands in the
            	// caller's object.
            	assignmentExpr3 = assignmentExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, assignmentExpr3.Tree);

            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "expression"

    public class expression_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "assignmentExpr"
    // ExpressionParserv3.g:116:1: assignmentExpr[Expression expr] : ( ( leftHandSide[null] assignmentOp )=> leftHandSide[expr] assignmentOp assignmentExpr[nc] | ( conditionalExpr[null] assignmentOp )=> conditionalExpr[expr] assignmentOp | conditionalExpr[expr] );
    public ExpressionParserv3Parser.assignmentExpr_return assignmentExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Chooses between three shapes using two speculative parses. A real assignment is checked
        // first: a name or indexed element, an assignment operator, then a right side. Next, an
        // ordinary expression followed by an assignment operator is reported as an assignment to a
        // non-lvalue. Anything else is a plain conditional expression. Assignment groups to the
        // right because the right side recurses into this same rule.
        ExpressionParserv3Parser.assignmentExpr_return retval = new ExpressionParserv3Parser.assignmentExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        ExpressionParserv3Parser.leftHandSide_return leftHandSide4 = default(ExpressionParserv3Parser.leftHandSide_return);

        ExpressionParserv3Parser.assignmentOp_return assignmentOp5 = default(ExpressionParserv3Parser.assignmentOp_return);

        ExpressionParserv3Parser.assignmentExpr_return assignmentExpr6 = default(ExpressionParserv3Parser.assignmentExpr_return);

        ExpressionParserv3Parser.conditionalExpr_return conditionalExpr7 = default(ExpressionParserv3Parser.conditionalExpr_return);

        ExpressionParserv3Parser.assignmentOp_return assignmentOp8 = default(ExpressionParserv3Parser.assignmentOp_return);

        ExpressionParserv3Parser.conditionalExpr_return conditionalExpr9 = default(ExpressionParserv3Parser.conditionalExpr_return);


         
        	// Receives the right side of an assignment. It is created even on paths that never use
        	// it, and it is passed to AddParentRightSibling only after the recursive call has
        	// filled it.
        	Expression nc = new Expression(); 

        try 
    	{
            // ExpressionParserv3.g:120:2: ( ( leftHandSide[null] assignmentOp )=> leftHandSide[expr] assignmentOp assignmentExpr[nc] | ( conditionalExpr[null] assignmentOp )=> conditionalExpr[expr] assignmentOp | conditionalExpr[expr] )
            int alt2 = 3;
            // synpred1 is tried before synpred2 because a plain name followed by an assignment
            // operator satisfies both; reversed, every valid assignment would take the error case.
            // Each predicate parses ahead with backtracking raised and then rewinds. An expression
            // without assignment is therefore scanned by both predicates before case 3 parses it
            // for real, and nested parentheses repeat this inside each scan.
            alt2 = synpred1_ExpressionParserv3() ? 1 : synpred2_ExpressionParserv3() ? 2 : 3;
            switch (alt2) 
            {
                // Example a = b = 3. The left side a is written into expr, and the operator
                // becomes the tree root above it. Then b = 3 is parsed into nc by a recursive
                // call, which itself takes this case, so the result groups as a = (b = 3).
                case 1 :
                    // ExpressionParserv3.g:121:4: ( leftHandSide[null] assignmentOp )=> leftHandSide[expr] assignmentOp assignmentExpr[nc]
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	PushFollow(FOLLOW_leftHandSide_in_assignmentExpr125);
                    	leftHandSide4 = leftHandSide(expr);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, leftHandSide4.Tree);
                    	PushFollow(FOLLOW_assignmentOp_in_assignmentExpr130);
                    	assignmentOp5 = assignmentOp();
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if (state.backtracking == 0)
                    	{
                    		// BecomeRoot makes the operator node the parent of what root_0 holds
                    		// so far. Once the right side is added, the tree has the form (op lhs
                    		// rhs).
                    		root_0 = (object)adaptor.BecomeRoot(assignmentOp5.Tree, root_0);
                    	}
                    	PushFollow(FOLLOW_assignmentExpr_in_assignmentExpr135);
                    	assignmentExpr6 = assignmentExpr(nc);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, assignmentExpr6.Tree);
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// Runs only after the right side is complete, so nc is fully built
                    		// when it is attached. The operator comes from assignmentOp's op
                    		// result.
                    		expr.AddParentRightSibling((assignmentOp5 != null ? assignmentOp5.op : default(Operator)), nc);
                    		  
                    	}

                    }
                    break;
                // Reached for inputs such as 1 = x or (a) = 2, where the part before the operator
                // parses as an expression but not as a name or indexed element. Only that
                // expression and the operator are consumed. The right side stays in the stream,
                // where the enclosing rule meets it in place of the EOF, bracket, comma or colon
                // it expects, and records a further error.
                case 2 :
                    // ExpressionParserv3.g:130:4: ( conditionalExpr[null] assignmentOp )=> conditionalExpr[expr] assignmentOp
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	PushFollow(FOLLOW_conditionalExpr_in_assignmentExpr155);
                    	conditionalExpr7 = conditionalExpr(expr);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, conditionalExpr7.Tree);
                    	PushFollow(FOLLOW_assignmentOp_in_assignmentExpr161);
                    	assignmentOp8 = assignmentOp();
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, assignmentOp8.Tree);
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// The message quotes the source text of the left expression, recovered
                    		// from its first and last tokens through input.ToString(start, stop),
                    		// together with the full input. This is the one place an error is
                    		// recorded without an exception, so Valid turns false even though the
                    		// tokens themselves were recognized.
                    		errors.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.AssignmentToNonLValue, (conditionalExpr7 != null ? input.ToString((IToken) conditionalExpr7.Start,(IToken) conditionalExpr7.Stop) : null), Input)); 
                    		  
                    	}

                    }
                    break;
                // The common path: a conditional expression with no assignment, written straight
                // into expr.
                case 3 :
                    // ExpressionParserv3.g:136:4: conditionalExpr[expr]
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	PushFollow(FOLLOW_conditionalExpr_in_assignmentExpr171);
                    	conditionalExpr9 = conditionalExpr(expr);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, conditionalExpr9.Tree);

                    }
                    break;

            }
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            // After recovery this rule still returns normally, so an enclosing parenthesis, index
            // or argument list can try to continue.
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "assignmentExpr"

    public class assignmentExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "leftHandSide"
    // ExpressionParserv3.g:141:1: leftHandSide[Expression expr] : ( ID | arrayIdx[expr] );
    public ExpressionParserv3Parser.leftHandSide_return leftHandSide(Expression expr) // throws RecognitionException [1]
    {   
        // Accepts only what can be assigned: a bare name, or a name followed by a bracketed index.
        // Both begin with ID, so the choice needs two tokens of lookahead. postfixExpression uses
        // this rule, and so does synpred1 with a null expr. That works because every action here
        // is skipped while backtracking.
        ExpressionParserv3Parser.leftHandSide_return retval = new ExpressionParserv3Parser.leftHandSide_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken ID10 = null;
        ExpressionParserv3Parser.arrayIdx_return arrayIdx11 = default(ExpressionParserv3Parser.arrayIdx_return);

        object ID10_tree=null;

        try 
    	{
            // ExpressionParserv3.g:142:2: ( ID | arrayIdx[expr] )
            int alt3 = 2;
            int LA3_0 = input.LA(1);

            // Anything other than ID fails here. In a speculative parse that only sets failed, so
            // synpred1 answers false for a leading literal or parenthesis.
            if ( (LA3_0 == ID) )
            {
                int LA3_1 = input.LA(2);

                // ID counts as a plain name when the next token is one that can end or continue an
                // expression without indexing or calling it. Those are EOF, any assignment or
                // binary operator (ASSIGN through MODULO), POWER, INCREMENT, DECREMENT, RPAREN,
                // RSQBRACKET or COMMA. LSQBRACKET selects indexing. LPAREN or anything else
                // reaches the exception below, so a call such as f(x) is never an lvalue.
                if ( (LA3_1 == EOF || (LA3_1 >= ASSIGN && LA3_1 <= MODULO) || (LA3_1 >= POWER && LA3_1 <= DECREMENT) || LA3_1 == RPAREN || LA3_1 == RSQBRACKET || LA3_1 == COMMA) )
                {
                    alt3 = 1;
                }
                else if ( (LA3_1 == LSQBRACKET) )
                {
                    alt3 = 2;
                }
                else 
                {
                    // In a speculative parse a failure must not throw. Setting failed lets the
                    // predicate answer false, and the caller then picks another alternative.
                    if (state.backtracking > 0) {state.failed = true; return retval;}
                    NoViableAltException nvae_d3s1 =
                        new NoViableAltException("", 3, 1, input);

                    throw nvae_d3s1;
                }
            }
            else 
            {
                if (state.backtracking > 0) {state.failed = true; return retval;}
                NoViableAltException nvae_d3s0 =
                    new NoViableAltException("", 3, 0, input);

                throw nvae_d3s0;
            }
            switch (alt3) 
            {
                case 1 :
                    // ExpressionParserv3.g:143:4: ID
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	// Matched again for real, even though lookahead already saw the ID. In a
                    	// speculative parse a mismatch here only sets failed.
                    	ID10=(IToken)Match(input,ID,FOLLOW_ID_in_leftHandSide184); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{ID10_tree = (object)adaptor.Create(ID10);
                    		// The ID node becomes this rule's root, so the rule returns a single
                    		// node rather than a nil list.
                    		root_0 = (object)adaptor.BecomeRoot(ID10_tree, root_0);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// The passed-in expr becomes an identifier reference carrying the
                    		// name's text.
                    		expr.Operation = Operator.Identifier; expr.SetIdentifier((ID10 != null ? ID10.Text : null)); 
                    		  
                    	}

                    }
                    break;
                case 2 :
                    // ExpressionParserv3.g:146:4: arrayIdx[expr]
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	PushFollow(FOLLOW_arrayIdx_in_leftHandSide198);
                    	// Indexed element: arrayIdx fills expr with the array name and the index
                    	// expression.
                    	arrayIdx11 = arrayIdx(expr);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, arrayIdx11.Tree);

                    }
                    break;

            }
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "leftHandSide"

    public class leftHandSide_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "assignmentOp"
    // ExpressionParserv3.g:152:1: assignmentOp returns [Operator op] : ( ASSIGN | POWASSIGN | MULASSIGN | DIVASSIGN | MODASSIGN | ADDASSIGN | SUBASSIGN | LEFTASSIGN | RIGHTASSIGN | ANDASSIGN | ORASSIGN | XORASSIGN );
    public ExpressionParserv3Parser.assignmentOp_return assignmentOp() // throws RecognitionException [1]
    {   
        // Matches one plain or compound assignment token and reports the corresponding Operator in
        // op. The first switch only chooses the alternative from one token of lookahead; the
        // second switch performs the match and sets op. Twelve token types are accepted, ASSIGN
        // through XORASSIGN, which are the consecutive types 5 to 16.
        ExpressionParserv3Parser.assignmentOp_return retval = new ExpressionParserv3Parser.assignmentOp_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken ASSIGN12 = null;
        IToken POWASSIGN13 = null;
        IToken MULASSIGN14 = null;
        IToken DIVASSIGN15 = null;
        IToken MODASSIGN16 = null;
        IToken ADDASSIGN17 = null;
        IToken SUBASSIGN18 = null;
        IToken LEFTASSIGN19 = null;
        IToken RIGHTASSIGN20 = null;
        IToken ANDASSIGN21 = null;
        IToken ORASSIGN22 = null;
        IToken XORASSIGN23 = null;

        object ASSIGN12_tree=null;
        object POWASSIGN13_tree=null;
        object MULASSIGN14_tree=null;
        object DIVASSIGN15_tree=null;
        object MODASSIGN16_tree=null;
        object ADDASSIGN17_tree=null;
        object SUBASSIGN18_tree=null;
        object LEFTASSIGN19_tree=null;
        object RIGHTASSIGN20_tree=null;
        object ANDASSIGN21_tree=null;
        object ORASSIGN22_tree=null;
        object XORASSIGN23_tree=null;
         // Default result. It is kept if the match fails or the rule runs speculatively, since op
         // is only assigned when backtracking is zero.
         retval.op = Operator.None; 
        try 
    	{
            // ExpressionParserv3.g:154:2: ( ASSIGN | POWASSIGN | MULASSIGN | DIVASSIGN | MODASSIGN | ADDASSIGN | SUBASSIGN | LEFTASSIGN | RIGHTASSIGN | ANDASSIGN | ORASSIGN | XORASSIGN )
            int alt4 = 12;
            switch ( input.LA(1) ) 
            {
            case ASSIGN:
            	{
                alt4 = 1;
                }
                break;
            case POWASSIGN:
            	{
                alt4 = 2;
                }
                break;
            case MULASSIGN:
            	{
                alt4 = 3;
                }
                break;
            case DIVASSIGN:
            	{
                alt4 = 4;
                }
                break;
            case MODASSIGN:
            	{
                alt4 = 5;
                }
                break;
            case ADDASSIGN:
            	{
                alt4 = 6;
                }
                break;
            case SUBASSIGN:
            	{
                alt4 = 7;
                }
                break;
            case LEFTASSIGN:
            	{
                alt4 = 8;
                }
                break;
            case RIGHTASSIGN:
            	{
                alt4 = 9;
                }
                break;
            case ANDASSIGN:
            	{
                alt4 = 10;
                }
                break;
            case ORASSIGN:
            	{
                alt4 = 11;
                }
                break;
            case XORASSIGN:
            	{
                alt4 = 12;
                }
                break;
            	default:
            	    // No assignment token here. During a predicate this quietly fails the
            	    // predicate, which is how synpred1 and synpred2 reject input without an
            	    // assignment; outside one it is a real error.
            	    if (state.backtracking > 0) {state.failed = true; return retval;}
            	    NoViableAltException nvae_d4s0 =
            	        new NoViableAltException("", 4, 0, input);

            	    throw nvae_d4s0;
            }

            switch (alt4) 
            {
                case 1 :
                    // ExpressionParserv3.g:155:3: ASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	ASSIGN12=(IToken)Match(input,ASSIGN,FOLLOW_ASSIGN_in_assignmentOp226); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{ASSIGN12_tree = (object)adaptor.Create(ASSIGN12);
                    		// The token node is added under a nil root. RulePostProcessing then
                    		// collapses that single-child nil root into the token node itself,
                    		// which assignmentExpr passes to BecomeRoot.
                    		adaptor.AddChild(root_0, ASSIGN12_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// Each alternative maps one token type to one Operator. The eleven
                    		// cases below follow the same pattern, for example LEFTASSIGN to
                    		// LeftShiftAssign and XORASSIGN to XORAssign.
                    		retval.op = Operator.Assign; 
                    	}

                    }
                    break;
                case 2 :
                    // ExpressionParserv3.g:156:5: POWASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	POWASSIGN13=(IToken)Match(input,POWASSIGN,FOLLOW_POWASSIGN_in_assignmentOp238); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{POWASSIGN13_tree = (object)adaptor.Create(POWASSIGN13);
                    		adaptor.AddChild(root_0, POWASSIGN13_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		retval.op = Operator.PowerAssign; 
                    	}

                    }
                    break;
                case 3 :
                    // ExpressionParserv3.g:157:5: MULASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	MULASSIGN14=(IToken)Match(input,MULASSIGN,FOLLOW_MULASSIGN_in_assignmentOp249); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{MULASSIGN14_tree = (object)adaptor.Create(MULASSIGN14);
                    		adaptor.AddChild(root_0, MULASSIGN14_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		retval.op = Operator.MultiplyAssign; 
                    	}

                    }
                    break;
                case 4 :
                    // ExpressionParserv3.g:158:5: DIVASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	DIVASSIGN15=(IToken)Match(input,DIVASSIGN,FOLLOW_DIVASSIGN_in_assignmentOp260); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{DIVASSIGN15_tree = (object)adaptor.Create(DIVASSIGN15);
                    		adaptor.AddChild(root_0, DIVASSIGN15_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		retval.op = Operator.DivideAssign; 
                    	}

                    }
                    break;
                case 5 :
                    // ExpressionParserv3.g:159:5: MODASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	MODASSIGN16=(IToken)Match(input,MODASSIGN,FOLLOW_MODASSIGN_in_assignmentOp271); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{MODASSIGN16_tree = (object)adaptor.Create(MODASSIGN16);
                    		adaptor.AddChild(root_0, MODASSIGN16_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		retval.op = Operator.ModuloAssign; 
                    	}

                    }
                    break;
                case 6 :
                    // ExpressionParserv3.g:160:5: ADDASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	ADDASSIGN17=(IToken)Match(input,ADDASSIGN,FOLLOW_ADDASSIGN_in_assignmentOp282); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{ADDASSIGN17_tree = (object)adaptor.Create(ADDASSIGN17);
                    		adaptor.AddChild(root_0, ADDASSIGN17_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		retval.op = Operator.AddAssign; 
                    	}

                    }
                    break;
                case 7 :
                    // ExpressionParserv3.g:161:5: SUBASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	SUBASSIGN18=(IToken)Match(input,SUBASSIGN,FOLLOW_SUBASSIGN_in_assignmentOp293); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{SUBASSIGN18_tree = (object)adaptor.Create(SUBASSIGN18);
                    		adaptor.AddChild(root_0, SUBASSIGN18_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		retval.op = Operator.SubtractAssign; 
                    	}

                    }
                    break;
                case 8 :
                    // ExpressionParserv3.g:162:5: LEFTASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	LEFTASSIGN19=(IToken)Match(input,LEFTASSIGN,FOLLOW_LEFTASSIGN_in_assignmentOp304); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{LEFTASSIGN19_tree = (object)adaptor.Create(LEFTASSIGN19);
                    		adaptor.AddChild(root_0, LEFTASSIGN19_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		retval.op = Operator.LeftShiftAssign; 
                    	}

                    }
                    break;
                case 9 :
                    // ExpressionParserv3.g:163:5: RIGHTASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	RIGHTASSIGN20=(IToken)Match(input,RIGHTASSIGN,FOLLOW_RIGHTASSIGN_in_assignmentOp315); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{RIGHTASSIGN20_tree = (object)adaptor.Create(RIGHTASSIGN20);
                    		adaptor.AddChild(root_0, RIGHTASSIGN20_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		retval.op = Operator.RightShiftAssign; 
                    	}

                    }
                    break;
                case 10 :
                    // ExpressionParserv3.g:164:5: ANDASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	ANDASSIGN21=(IToken)Match(input,ANDASSIGN,FOLLOW_ANDASSIGN_in_assignmentOp326); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{ANDASSIGN21_tree = (object)adaptor.Create(ANDASSIGN21);
                    		adaptor.AddChild(root_0, ANDASSIGN21_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		retval.op = Operator.ANDAssign; 
                    	}

                    }
                    break;
                case 11 :
                    // ExpressionParserv3.g:165:5: ORASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	ORASSIGN22=(IToken)Match(input,ORASSIGN,FOLLOW_ORASSIGN_in_assignmentOp337); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{ORASSIGN22_tree = (object)adaptor.Create(ORASSIGN22);
                    		adaptor.AddChild(root_0, ORASSIGN22_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		retval.op = Operator.ORAssign; 
                    	}

                    }
                    break;
                case 12 :
                    // ExpressionParserv3.g:166:5: XORASSIGN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	XORASSIGN23=(IToken)Match(input,XORASSIGN,FOLLOW_XORASSIGN_in_assignmentOp348); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{XORASSIGN23_tree = (object)adaptor.Create(XORASSIGN23);
                    		adaptor.AddChild(root_0, XORASSIGN23_tree);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		retval.op = Operator.XORAssign; 
                    	}

                    }
                    break;

            }
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "assignmentOp"

    public class assignmentOp_return : ParserRuleReturnScope
    {
        /// <summary>
        /// Set by assignmentOp to the Operator for the matched token. assignmentExpr reads it after
        /// the call to label the new assignment in the Expression model.
        /// </summary>
        public Operator op;
    	private object tree;
    	override public object Tree
    	{
    		get { return tree; }
    		set { tree = (object) value; }
    	}
    };


    // $ANTLR start "conditionalExpr"
    // ExpressionParserv3.g:173:1: conditionalExpr[Expression expr] : logicORExpr[expr] ( QMARK expression[nc1] COLON conditionalExpr[nc2] )? ;
    public ExpressionParserv3Parser.conditionalExpr_return conditionalExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Parses a logical-or expression and, if QMARK follows, a ternary. The middle part is a
        // full expression and may contain an assignment, while the last part recurses into this
        // rule, so chained ternaries group to the right. For a QMARK b COLON c QMARK d COLON e,
        // the else part c QMARK d COLON e is parsed as one unit into nc2.
        ExpressionParserv3Parser.conditionalExpr_return retval = new ExpressionParserv3Parser.conditionalExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken QMARK25 = null;
        IToken COLON27 = null;
        ExpressionParserv3Parser.logicORExpr_return logicORExpr24 = default(ExpressionParserv3Parser.logicORExpr_return);

        ExpressionParserv3Parser.expression_return expression26 = default(ExpressionParserv3Parser.expression_return);

        ExpressionParserv3Parser.conditionalExpr_return conditionalExpr28 = default(ExpressionParserv3Parser.conditionalExpr_return);


        object QMARK25_tree=null;
        object COLON27_tree=null;
         // Branch holders for the ternary. They stay null until a QMARK is seen outside a
         // speculative parse. During backtracking they are passed down as null, which does no harm
         // because no action runs then.
         Expression nc1 = null, nc2 = null; 
        try 
    	{
            // ExpressionParserv3.g:175:2: ( logicORExpr[expr] ( QMARK expression[nc1] COLON conditionalExpr[nc2] )? )
            // ExpressionParserv3.g:176:3: logicORExpr[expr] ( QMARK expression[nc1] COLON conditionalExpr[nc2] )?
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_logicORExpr_in_conditionalExpr380);
            	// The condition, or the whole result if no QMARK follows, is written straight into
            	// expr.
            	logicORExpr24 = logicORExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, logicORExpr24.Tree);
            	// ExpressionParserv3.g:177:3: ( QMARK expression[nc1] COLON conditionalExpr[nc2] )?
            	int alt5 = 2;
            	int LA5_0 = input.LA(1);

            	// One token decides. Only QMARK starts the optional part; anything else ends the
            	// rule, leaving expr as the logical-or result.
            	if ( (LA5_0 == QMARK) )
            	{
            	    alt5 = 1;
            	}
            	switch (alt5) 
            	{
            	    case 1 :
            	        // ExpressionParserv3.g:178:4: QMARK expression[nc1] COLON conditionalExpr[nc2]
            	        {
            	        	QMARK25=(IToken)Match(input,QMARK,FOLLOW_QMARK_in_conditionalExpr390); if (state.failed) return retval;
            	        	if ( state.backtracking == 0 )
            	        	{QMARK25_tree = (object)adaptor.Create(QMARK25);
            	        		// QMARK becomes the root with the condition as its first child.
            	        		// The then-branch and else-branch trees are added as its second
            	        		// and third children, and COLON produces no node.
            	        		root_0 = (object)adaptor.BecomeRoot(QMARK25_tree, root_0);
            	        	}
            	        	if ( state.backtracking == 0 )
            	        	{ 
            	        		nc1 = new Expression(); nc2 = new Expression(); 
            	        	}
            	        	PushFollow(FOLLOW_expression_in_conditionalExpr402);
            	        	expression26 = expression(nc1);
            	        	state.followingStackPointer--;
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, expression26.Tree);
            	        	COLON27=(IToken)Match(input,COLON,FOLLOW_COLON_in_conditionalExpr411); if (state.failed) return retval;
            	        	PushFollow(FOLLOW_conditionalExpr_in_conditionalExpr417);
            	        	conditionalExpr28 = conditionalExpr(nc2);
            	        	state.followingStackPointer--;
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, conditionalExpr28.Tree);
            	        	if ( state.backtracking == 0 )
            	        	{ 
            	        		// These two calls must stay in this order. The first hands the
            	        		// operator and the then-branch to AddParentRightSibling. The
            	        		// else-branch is then appended with AddOperand, as a further
            	        		// operand, to whatever expr has become.
            	        		expr.AddParentRightSibling(Operator.Conditional, nc1); expr.AddOperand(nc2); 
            	        	}

            	        }
            	        break;

            	}


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "conditionalExpr"

    public class conditionalExpr_return : ParserRuleReturnScope
    {
        /// <summary>
        /// Start and Stop, inherited from ParserRuleReturnScope, are what assignmentExpr reads to
        /// quote the source text of a non-lvalue.
        /// </summary>
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "logicORExpr"
    // ExpressionParserv3.g:184:1: logicORExpr[Expression expr] : logicANDExpr[expr] ( LOGICOR logicANDExpr[nc] )* ;
    public ExpressionParserv3Parser.logicORExpr_return logicORExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Lowest binary level. It parses one logical-and operand into expr, then loops while
        // LOGICOR follows, parsing each further operand into a new Expression. Work proceeds left
        // to right: for a LOGICOR b LOGICOR c the tree is (LOGICOR (LOGICOR a b) c), and
        // AddParentRightSibling is called on the same expr, first with b and then with c.
        ExpressionParserv3Parser.logicORExpr_return retval = new ExpressionParserv3Parser.logicORExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken LOGICOR30 = null;
        ExpressionParserv3Parser.logicANDExpr_return logicANDExpr29 = default(ExpressionParserv3Parser.logicANDExpr_return);

        ExpressionParserv3Parser.logicANDExpr_return logicANDExpr31 = default(ExpressionParserv3Parser.logicANDExpr_return);


        object LOGICOR30_tree=null;
         // Right operand of the current iteration. It is replaced with a fresh object on each
         // pass, so operands are never shared.
         Expression nc = null; 
        try 
    	{
            // ExpressionParserv3.g:186:2: ( logicANDExpr[expr] ( LOGICOR logicANDExpr[nc] )* )
            // ExpressionParserv3.g:187:3: logicANDExpr[expr] ( LOGICOR logicANDExpr[nc] )*
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_logicANDExpr_in_logicORExpr451);
            	logicANDExpr29 = logicANDExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, logicANDExpr29.Tree);
            	// ExpressionParserv3.g:188:3: ( LOGICOR logicANDExpr[nc] )*
            	do 
            	{
            	    // Loop decision on one token of lookahead. Alternative 1 continues with
            	    // another operand; alternative 2 leaves through the goto to the label after
            	    // the loop.
            	    int alt6 = 2;
            	    int LA6_0 = input.LA(1);

            	    if ( (LA6_0 == LOGICOR) )
            	    {
            	        alt6 = 1;
            	    }


            	    switch (alt6) 
            		{
            			case 1 :
            			    // ExpressionParserv3.g:189:5: LOGICOR logicANDExpr[nc]
            			    {
            			    	LOGICOR30=(IToken)Match(input,LOGICOR,FOLLOW_LOGICOR_in_logicORExpr466); if (state.failed) return retval;
            			    	if ( state.backtracking == 0 )
            			    	{LOGICOR30_tree = (object)adaptor.Create(LOGICOR30);
            			    		// BecomeRoot puts the operator above everything parsed so far,
            			    		// which is what makes the tree left-associative.
            			    		root_0 = (object)adaptor.BecomeRoot(LOGICOR30_tree, root_0);
            			    	}
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		nc = new Expression(); 
            			    	}
            			    	PushFollow(FOLLOW_logicANDExpr_in_logicORExpr478);
            			    	logicANDExpr31 = logicANDExpr(nc);
            			    	state.followingStackPointer--;
            			    	if (state.failed) return retval;
            			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, logicANDExpr31.Tree);
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// Called only once the right operand is complete. expr is the
            			    		// same object on every pass, so the state this call leaves is
            			    		// what the next LOGICOR pass works on.
            			    		expr.AddParentRightSibling(Operator.LogicalOr, nc); 
            			    	}

            			    }
            			    break;

            			default:
            			    goto loop6;
            	    }
            	} while (true);

            	loop6:
            		;	// Stops C# compiler whining that label 'loop6' has no statements


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "logicORExpr"

    public class logicORExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "logicANDExpr"
    // ExpressionParserv3.g:196:1: logicANDExpr[Expression expr] : bitORExpr[expr] ( LOGICAND bitORExpr[nc] )* ;
    public ExpressionParserv3Parser.logicANDExpr_return logicANDExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Same loop shape as logicORExpr, one level tighter: bit-or operands joined by LOGICAND.
        // logicORExpr calls this rule for each of its operands, so in a LOGICOR b LOGICAND c the
        // part b LOGICAND c is parsed as a unit and the and binds first.
        ExpressionParserv3Parser.logicANDExpr_return retval = new ExpressionParserv3Parser.logicANDExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken LOGICAND33 = null;
        ExpressionParserv3Parser.bitORExpr_return bitORExpr32 = default(ExpressionParserv3Parser.bitORExpr_return);

        ExpressionParserv3Parser.bitORExpr_return bitORExpr34 = default(ExpressionParserv3Parser.bitORExpr_return);


        object LOGICAND33_tree=null;
         // Fresh right operand for each LOGICAND. It stays null while backtracking because it is
         // only created when actions run.
         Expression nc = null; 
        try 
    	{
            // ExpressionParserv3.g:198:2: ( bitORExpr[expr] ( LOGICAND bitORExpr[nc] )* )
            // ExpressionParserv3.g:199:3: bitORExpr[expr] ( LOGICAND bitORExpr[nc] )*
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_bitORExpr_in_logicANDExpr514);
            	bitORExpr32 = bitORExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, bitORExpr32.Tree);
            	// ExpressionParserv3.g:200:3: ( LOGICAND bitORExpr[nc] )*
            	do 
            	{
            	    int alt7 = 2;
            	    int LA7_0 = input.LA(1);

            	    if ( (LA7_0 == LOGICAND) )
            	    {
            	        alt7 = 1;
            	    }


            	    switch (alt7) 
            		{
            			case 1 :
            			    // ExpressionParserv3.g:201:5: LOGICAND bitORExpr[nc]
            			    {
            			    	LOGICAND33=(IToken)Match(input,LOGICAND,FOLLOW_LOGICAND_in_logicANDExpr529); if (state.failed) return retval;
            			    	if ( state.backtracking == 0 )
            			    	{LOGICAND33_tree = (object)adaptor.Create(LOGICAND33);
            			    		// Left-associative tree: a LOGICAND b LOGICAND c becomes
            			    		// (LOGICAND (LOGICAND a b) c).
            			    		root_0 = (object)adaptor.BecomeRoot(LOGICAND33_tree, root_0);
            			    	}
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		nc = new Expression(); 
            			    	}
            			    	PushFollow(FOLLOW_bitORExpr_in_logicANDExpr542);
            			    	bitORExpr34 = bitORExpr(nc);
            			    	state.followingStackPointer--;
            			    	if (state.failed) return retval;
            			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, bitORExpr34.Tree);
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// Records the logical and in the Expression model after its
            			    		// right operand has been filled.
            			    		expr.AddParentRightSibling(Operator.LogicalAnd, nc); 
            			    	}

            			    }
            			    break;

            			default:
            			    goto loop7;
            	    }
            	} while (true);

            	loop7:
            		;	// Stops C# compiler whining that label 'loop7' has no statements


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "logicANDExpr"

    public class logicANDExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "bitORExpr"
    // ExpressionParserv3.g:208:1: bitORExpr[Expression expr] : bitXORExpr[expr] ( BITOR bitXORExpr[nc] )* ;
    public ExpressionParserv3Parser.bitORExpr_return bitORExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Bit-xor operands joined by BITOR, binding tighter than the logical operators: in a
        // LOGICAND b BITOR c, the part b BITOR c is parsed first.
        ExpressionParserv3Parser.bitORExpr_return retval = new ExpressionParserv3Parser.bitORExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken BITOR36 = null;
        ExpressionParserv3Parser.bitXORExpr_return bitXORExpr35 = default(ExpressionParserv3Parser.bitXORExpr_return);

        ExpressionParserv3Parser.bitXORExpr_return bitXORExpr37 = default(ExpressionParserv3Parser.bitXORExpr_return);


        object BITOR36_tree=null;
         Expression nc = null; 
        try 
    	{
            // ExpressionParserv3.g:210:2: ( bitXORExpr[expr] ( BITOR bitXORExpr[nc] )* )
            // ExpressionParserv3.g:211:3: bitXORExpr[expr] ( BITOR bitXORExpr[nc] )*
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_bitXORExpr_in_bitORExpr580);
            	bitXORExpr35 = bitXORExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, bitXORExpr35.Tree);
            	// ExpressionParserv3.g:212:3: ( BITOR bitXORExpr[nc] )*
            	do 
            	{
            	    int alt8 = 2;
            	    int LA8_0 = input.LA(1);

            	    // Stops at the first token that is not BITOR, such as LOGICAND or RPAREN, and
            	    // leaves it for a rule further up.
            	    if ( (LA8_0 == BITOR) )
            	    {
            	        alt8 = 1;
            	    }


            	    switch (alt8) 
            		{
            			case 1 :
            			    // ExpressionParserv3.g:213:5: BITOR bitXORExpr[nc]
            			    {
            			    	BITOR36=(IToken)Match(input,BITOR,FOLLOW_BITOR_in_bitORExpr594); if (state.failed) return retval;
            			    	if ( state.backtracking == 0 )
            			    	{BITOR36_tree = (object)adaptor.Create(BITOR36);
            			    		root_0 = (object)adaptor.BecomeRoot(BITOR36_tree, root_0);
            			    	}
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		nc = new Expression(); 
            			    	}
            			    	PushFollow(FOLLOW_bitXORExpr_in_bitORExpr607);
            			    	bitXORExpr37 = bitXORExpr(nc);
            			    	state.followingStackPointer--;
            			    	if (state.failed) return retval;
            			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, bitXORExpr37.Tree);
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// Records the bitwise or with the right operand just parsed.
            			    		expr.AddParentRightSibling(Operator.BitwiseOr, nc); 
            			    	}

            			    }
            			    break;

            			default:
            			    goto loop8;
            	    }
            	} while (true);

            	loop8:
            		;	// Stops C# compiler whining that label 'loop8' has no statements


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "bitORExpr"

    public class bitORExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "bitXORExpr"
    // ExpressionParserv3.g:220:1: bitXORExpr[Expression expr] : bitANDExpr[expr] ( BITXOR bitANDExpr[nc] )* ;
    public ExpressionParserv3Parser.bitXORExpr_return bitXORExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Bit-and operands joined by BITXOR. Among the three bitwise operators BITAND binds
        // tightest and BITOR loosest, so a BITOR b BITXOR c BITAND d groups as a BITOR (b BITXOR
        // (c BITAND d)).
        ExpressionParserv3Parser.bitXORExpr_return retval = new ExpressionParserv3Parser.bitXORExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken BITXOR39 = null;
        ExpressionParserv3Parser.bitANDExpr_return bitANDExpr38 = default(ExpressionParserv3Parser.bitANDExpr_return);

        ExpressionParserv3Parser.bitANDExpr_return bitANDExpr40 = default(ExpressionParserv3Parser.bitANDExpr_return);


        object BITXOR39_tree=null;
         Expression nc = null; 
        try 
    	{
            // ExpressionParserv3.g:222:2: ( bitANDExpr[expr] ( BITXOR bitANDExpr[nc] )* )
            // ExpressionParserv3.g:223:3: bitANDExpr[expr] ( BITXOR bitANDExpr[nc] )*
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_bitANDExpr_in_bitXORExpr646);
            	bitANDExpr38 = bitANDExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, bitANDExpr38.Tree);
            	// ExpressionParserv3.g:224:3: ( BITXOR bitANDExpr[nc] )*
            	do 
            	{
            	    int alt9 = 2;
            	    int LA9_0 = input.LA(1);

            	    if ( (LA9_0 == BITXOR) )
            	    {
            	        alt9 = 1;
            	    }


            	    switch (alt9) 
            		{
            			case 1 :
            			    // ExpressionParserv3.g:225:5: BITXOR bitANDExpr[nc]
            			    {
            			    	BITXOR39=(IToken)Match(input,BITXOR,FOLLOW_BITXOR_in_bitXORExpr660); if (state.failed) return retval;
            			    	if ( state.backtracking == 0 )
            			    	{BITXOR39_tree = (object)adaptor.Create(BITXOR39);
            			    		root_0 = (object)adaptor.BecomeRoot(BITXOR39_tree, root_0);
            			    	}
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// A new holder on each pass, so in a BITXOR b BITXOR c the
            			    		// operands b and c go into separate objects.
            			    		nc = new Expression(); 
            			    	}
            			    	PushFollow(FOLLOW_bitANDExpr_in_bitXORExpr672);
            			    	bitANDExpr40 = bitANDExpr(nc);
            			    	state.followingStackPointer--;
            			    	if (state.failed) return retval;
            			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, bitANDExpr40.Tree);
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// Records the bitwise exclusive or.
            			    		expr.AddParentRightSibling(Operator.BitwiseXOr, nc); 
            			    	}

            			    }
            			    break;

            			default:
            			    goto loop9;
            	    }
            	} while (true);

            	loop9:
            		;	// Stops C# compiler whining that label 'loop9' has no statements


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "bitXORExpr"

    public class bitXORExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "bitANDExpr"
    // ExpressionParserv3.g:232:1: bitANDExpr[Expression expr] : equalityExpr[expr] ( BITAND equalityExpr[nc] )* ;
    public ExpressionParserv3Parser.bitANDExpr_return bitANDExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Equality operands joined by BITAND, so a EQUAL b BITAND c is read as (a EQUAL b) BITAND
        // c.
        ExpressionParserv3Parser.bitANDExpr_return retval = new ExpressionParserv3Parser.bitANDExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken BITAND42 = null;
        ExpressionParserv3Parser.equalityExpr_return equalityExpr41 = default(ExpressionParserv3Parser.equalityExpr_return);

        ExpressionParserv3Parser.equalityExpr_return equalityExpr43 = default(ExpressionParserv3Parser.equalityExpr_return);


        object BITAND42_tree=null;
         Expression nc = null; 
        try 
    	{
            // ExpressionParserv3.g:234:2: ( equalityExpr[expr] ( BITAND equalityExpr[nc] )* )
            // ExpressionParserv3.g:235:3: equalityExpr[expr] ( BITAND equalityExpr[nc] )*
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_equalityExpr_in_bitANDExpr710);
            	equalityExpr41 = equalityExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, equalityExpr41.Tree);
            	// ExpressionParserv3.g:236:3: ( BITAND equalityExpr[nc] )*
            	do 
            	{
            	    int alt10 = 2;
            	    int LA10_0 = input.LA(1);

            	    // A single-token test; this level needs no backtracking.
            	    if ( (LA10_0 == BITAND) )
            	    {
            	        alt10 = 1;
            	    }


            	    switch (alt10) 
            		{
            			case 1 :
            			    // ExpressionParserv3.g:237:5: BITAND equalityExpr[nc]
            			    {
            			    	BITAND42=(IToken)Match(input,BITAND,FOLLOW_BITAND_in_bitANDExpr724); if (state.failed) return retval;
            			    	if ( state.backtracking == 0 )
            			    	{BITAND42_tree = (object)adaptor.Create(BITAND42);
            			    		root_0 = (object)adaptor.BecomeRoot(BITAND42_tree, root_0);
            			    	}
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		nc = new Expression(); 
            			    	}
            			    	PushFollow(FOLLOW_equalityExpr_in_bitANDExpr736);
            			    	equalityExpr43 = equalityExpr(nc);
            			    	state.followingStackPointer--;
            			    	if (state.failed) return retval;
            			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, equalityExpr43.Tree);
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// Records the bitwise and once its right side is built.
            			    		expr.AddParentRightSibling(Operator.BitwiseAnd, nc); 
            			    	}

            			    }
            			    break;

            			default:
            			    goto loop10;
            	    }
            	} while (true);

            	loop10:
            		;	// Stops C# compiler whining that label 'loop10' has no statements


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "bitANDExpr"

    public class bitANDExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "equalityExpr"
    // ExpressionParserv3.g:244:1: equalityExpr[Expression expr] : comparisonExpr[expr] ( ( EQUAL | NOTEQUAL ) comparisonExpr[nc] )* ;
    public ExpressionParserv3Parser.equalityExpr_return equalityExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Comparison operands joined by EQUAL or NOTEQUAL. The outer loop tests for the pair with
        // a range check, which relies on EQUAL and NOTEQUAL being the consecutive types 24 and 25.
        // An inner decision then tells them apart and keeps the choice in op for the action after
        // the right operand.
        ExpressionParserv3Parser.equalityExpr_return retval = new ExpressionParserv3Parser.equalityExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken EQUAL45 = null;
        IToken NOTEQUAL46 = null;
        ExpressionParserv3Parser.comparisonExpr_return comparisonExpr44 = default(ExpressionParserv3Parser.comparisonExpr_return);

        ExpressionParserv3Parser.comparisonExpr_return comparisonExpr47 = default(ExpressionParserv3Parser.comparisonExpr_return);


        object EQUAL45_tree=null;
        object NOTEQUAL46_tree=null;
         // op carries the chosen operator from the token match to the AddParentRightSibling call,
         // which happens only after the right operand is parsed. Each pass overwrites it.
         Operator op = Operator.None; Expression nc = null; 
        try 
    	{
            // ExpressionParserv3.g:246:2: ( comparisonExpr[expr] ( ( EQUAL | NOTEQUAL ) comparisonExpr[nc] )* )
            // ExpressionParserv3.g:247:3: comparisonExpr[expr] ( ( EQUAL | NOTEQUAL ) comparisonExpr[nc] )*
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_comparisonExpr_in_equalityExpr772);
            	comparisonExpr44 = comparisonExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, comparisonExpr44.Tree);
            	// ExpressionParserv3.g:248:3: ( ( EQUAL | NOTEQUAL ) comparisonExpr[nc] )*
            	do 
            	{
            	    int alt12 = 2;
            	    int LA12_0 = input.LA(1);

            	    // EQUAL through NOTEQUAL, types 24 to 25.
            	    if ( ((LA12_0 >= EQUAL && LA12_0 <= NOTEQUAL)) )
            	    {
            	        alt12 = 1;
            	    }


            	    switch (alt12) 
            		{
            			case 1 :
            			    // ExpressionParserv3.g:249:4: ( EQUAL | NOTEQUAL ) comparisonExpr[nc]
            			    {
            			    	// ExpressionParserv3.g:249:4: ( EQUAL | NOTEQUAL )
            			    	int alt11 = 2;
            			    	int LA11_0 = input.LA(1);

            			    	if ( (LA11_0 == EQUAL) )
            			    	{
            			    	    alt11 = 1;
            			    	}
            			    	else if ( (LA11_0 == NOTEQUAL) )
            			    	{
            			    	    alt11 = 2;
            			    	}
            			    	else 
            			    	{
            			    	    if (state.backtracking > 0) {state.failed = true; return retval;}
            			    	    NoViableAltException nvae_d11s0 =
            			    	        new NoViableAltException("", 11, 0, input);

            			    	    throw nvae_d11s0;
            			    	}
            			    	switch (alt11) 
            			    	{
            			    	    case 1 :
            			    	        // ExpressionParserv3.g:250:5: EQUAL
            			    	        {
            			    	        	EQUAL45=(IToken)Match(input,EQUAL,FOLLOW_EQUAL_in_equalityExpr787); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{EQUAL45_tree = (object)adaptor.Create(EQUAL45);
            			    	        		root_0 = (object)adaptor.BecomeRoot(EQUAL45_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		// Kept for the action below. The tree already has
            			    	        		// EQUAL as its new root.
            			    	        		op = Operator.Equality; 
            			    	        	}

            			    	        }
            			    	        break;
            			    	    case 2 :
            			    	        // ExpressionParserv3.g:251:5: NOTEQUAL
            			    	        {
            			    	        	NOTEQUAL46=(IToken)Match(input,NOTEQUAL,FOLLOW_NOTEQUAL_in_equalityExpr800); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{NOTEQUAL46_tree = (object)adaptor.Create(NOTEQUAL46);
            			    	        		root_0 = (object)adaptor.BecomeRoot(NOTEQUAL46_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.Inequality; 
            			    	        	}

            			    	        }
            			    	        break;

            			    	}

            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// Created after the operator match, so each comparison's right
            			    		// side gets its own object.
            			    		nc = new Expression(); 
            			    	}
            			    	PushFollow(FOLLOW_comparisonExpr_in_equalityExpr823);
            			    	comparisonExpr47 = comparisonExpr(nc);
            			    	state.followingStackPointer--;
            			    	if (state.failed) return retval;
            			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, comparisonExpr47.Tree);
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// Applies whichever of Equality or Inequality this pass
            			    		// matched. For a EQUAL b NOTEQUAL c it runs twice: first with
            			    		// Equality and b, then with Inequality and c.
            			    		expr.AddParentRightSibling(op, nc); 
            			    	}

            			    }
            			    break;

            			default:
            			    goto loop12;
            	    }
            	} while (true);

            	loop12:
            		;	// Stops C# compiler whining that label 'loop12' has no statements


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "equalityExpr"

    public class equalityExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "comparisonExpr"
    // ExpressionParserv3.g:258:1: comparisonExpr[Expression expr] : shiftExpr[expr] ( ( LESS | GREATER | LESSEQ | GREATEREQ ) shiftExpr[nc] )* ;
    public ExpressionParserv3Parser.comparisonExpr_return comparisonExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Shift operands joined by LESS, GREATER, LESSEQ or GREATEREQ. All four share one level
        // and group to the left, so a LESS b LESS c compares (a LESS b) with c. The loop accepts
        // the range 26 to 29, and the inner switch picks the exact operator.
        ExpressionParserv3Parser.comparisonExpr_return retval = new ExpressionParserv3Parser.comparisonExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken LESS49 = null;
        IToken GREATER50 = null;
        IToken LESSEQ51 = null;
        IToken GREATEREQ52 = null;
        ExpressionParserv3Parser.shiftExpr_return shiftExpr48 = default(ExpressionParserv3Parser.shiftExpr_return);

        ExpressionParserv3Parser.shiftExpr_return shiftExpr53 = default(ExpressionParserv3Parser.shiftExpr_return);


        object LESS49_tree=null;
        object GREATER50_tree=null;
        object LESSEQ51_tree=null;
        object GREATEREQ52_tree=null;
         // Same pairing of op and nc as in equalityExpr: the matched token sets op, which is used
         // once the right operand is parsed.
         Operator op = Operator.None; Expression nc = null; 
        try 
    	{
            // ExpressionParserv3.g:260:2: ( shiftExpr[expr] ( ( LESS | GREATER | LESSEQ | GREATEREQ ) shiftExpr[nc] )* )
            // ExpressionParserv3.g:261:3: shiftExpr[expr] ( ( LESS | GREATER | LESSEQ | GREATEREQ ) shiftExpr[nc] )*
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_shiftExpr_in_comparisonExpr859);
            	shiftExpr48 = shiftExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, shiftExpr48.Tree);
            	// ExpressionParserv3.g:262:3: ( ( LESS | GREATER | LESSEQ | GREATEREQ ) shiftExpr[nc] )*
            	do 
            	{
            	    int alt14 = 2;
            	    int LA14_0 = input.LA(1);

            	    // LESS through GREATEREQ, types 26 to 29; this test depends on that numbering.
            	    if ( ((LA14_0 >= LESS && LA14_0 <= GREATEREQ)) )
            	    {
            	        alt14 = 1;
            	    }


            	    switch (alt14) 
            		{
            			case 1 :
            			    // ExpressionParserv3.g:263:4: ( LESS | GREATER | LESSEQ | GREATEREQ ) shiftExpr[nc]
            			    {
            			    	// ExpressionParserv3.g:263:4: ( LESS | GREATER | LESSEQ | GREATEREQ )
            			    	int alt13 = 4;
            			    	switch ( input.LA(1) ) 
            			    	{
            			    	case LESS:
            			    		{
            			    	    alt13 = 1;
            			    	    }
            			    	    break;
            			    	case GREATER:
            			    		{
            			    	    alt13 = 2;
            			    	    }
            			    	    break;
            			    	case LESSEQ:
            			    		{
            			    	    alt13 = 3;
            			    	    }
            			    	    break;
            			    	case GREATEREQ:
            			    		{
            			    	    alt13 = 4;
            			    	    }
            			    	    break;
            			    		default:
            			    		    if (state.backtracking > 0) {state.failed = true; return retval;}
            			    		    NoViableAltException nvae_d13s0 =
            			    		        new NoViableAltException("", 13, 0, input);

            			    		    throw nvae_d13s0;
            			    	}

            			    	switch (alt13) 
            			    	{
            			    	    case 1 :
            			    	        // ExpressionParserv3.g:264:5: LESS
            			    	        {
            			    	        	LESS49=(IToken)Match(input,LESS,FOLLOW_LESS_in_comparisonExpr872); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{LESS49_tree = (object)adaptor.Create(LESS49);
            			    	        		root_0 = (object)adaptor.BecomeRoot(LESS49_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		// Less. The other three cases map GREATER, LESSEQ
            			    	        		// and GREATEREQ to Greater, LessOrEqual and
            			    	        		// GreaterOrEqual.
            			    	        		op = Operator.Less; 
            			    	        	}

            			    	        }
            			    	        break;
            			    	    case 2 :
            			    	        // ExpressionParserv3.g:265:5: GREATER
            			    	        {
            			    	        	GREATER50=(IToken)Match(input,GREATER,FOLLOW_GREATER_in_comparisonExpr885); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{GREATER50_tree = (object)adaptor.Create(GREATER50);
            			    	        		root_0 = (object)adaptor.BecomeRoot(GREATER50_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.Greater; 
            			    	        	}

            			    	        }
            			    	        break;
            			    	    case 3 :
            			    	        // ExpressionParserv3.g:266:5: LESSEQ
            			    	        {
            			    	        	LESSEQ51=(IToken)Match(input,LESSEQ,FOLLOW_LESSEQ_in_comparisonExpr897); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{LESSEQ51_tree = (object)adaptor.Create(LESSEQ51);
            			    	        		root_0 = (object)adaptor.BecomeRoot(LESSEQ51_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.LessOrEqual; 
            			    	        	}

            			    	        }
            			    	        break;
            			    	    case 4 :
            			    	        // ExpressionParserv3.g:267:5: GREATEREQ
            			    	        {
            			    	        	GREATEREQ52=(IToken)Match(input,GREATEREQ,FOLLOW_GREATEREQ_in_comparisonExpr910); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{GREATEREQ52_tree = (object)adaptor.Create(GREATEREQ52);
            			    	        		root_0 = (object)adaptor.BecomeRoot(GREATEREQ52_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.GreaterOrEqual; 
            			    	        	}

            			    	        }
            			    	        break;

            			    	}

            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		nc = new Expression(); 
            			    	}
            			    	PushFollow(FOLLOW_shiftExpr_in_comparisonExpr933);
            			    	shiftExpr53 = shiftExpr(nc);
            			    	state.followingStackPointer--;
            			    	if (state.failed) return retval;
            			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, shiftExpr53.Tree);
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// Records the comparison with its right operand.
            			    		expr.AddParentRightSibling(op, nc); 
            			    	}

            			    }
            			    break;

            			default:
            			    goto loop14;
            	    }
            	} while (true);

            	loop14:
            		;	// Stops C# compiler whining that label 'loop14' has no statements


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "comparisonExpr"

    public class comparisonExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "shiftExpr"
    // ExpressionParserv3.g:274:1: shiftExpr[Expression expr] : additiveExpr[expr] ( ( LEFTSHIFT | RIGHTSHIFT ) additiveExpr[nc] )* ;
    public ExpressionParserv3Parser.shiftExpr_return shiftExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Additive operands joined by LEFTSHIFT or RIGHTSHIFT. In a LEFTSHIFT b ADD c, the shift
        // amount is the whole sum b ADD c.
        ExpressionParserv3Parser.shiftExpr_return retval = new ExpressionParserv3Parser.shiftExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken LEFTSHIFT55 = null;
        IToken RIGHTSHIFT56 = null;
        ExpressionParserv3Parser.additiveExpr_return additiveExpr54 = default(ExpressionParserv3Parser.additiveExpr_return);

        ExpressionParserv3Parser.additiveExpr_return additiveExpr57 = default(ExpressionParserv3Parser.additiveExpr_return);


        object LEFTSHIFT55_tree=null;
        object RIGHTSHIFT56_tree=null;
         Operator op = Operator.None; Expression nc = null; 
        try 
    	{
            // ExpressionParserv3.g:276:2: ( additiveExpr[expr] ( ( LEFTSHIFT | RIGHTSHIFT ) additiveExpr[nc] )* )
            // ExpressionParserv3.g:277:3: additiveExpr[expr] ( ( LEFTSHIFT | RIGHTSHIFT ) additiveExpr[nc] )*
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_additiveExpr_in_shiftExpr969);
            	additiveExpr54 = additiveExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, additiveExpr54.Tree);
            	// ExpressionParserv3.g:278:3: ( ( LEFTSHIFT | RIGHTSHIFT ) additiveExpr[nc] )*
            	do 
            	{
            	    int alt16 = 2;
            	    int LA16_0 = input.LA(1);

            	    // LEFTSHIFT and RIGHTSHIFT are the consecutive types 30 and 31.
            	    if ( ((LA16_0 >= LEFTSHIFT && LA16_0 <= RIGHTSHIFT)) )
            	    {
            	        alt16 = 1;
            	    }


            	    switch (alt16) 
            		{
            			case 1 :
            			    // ExpressionParserv3.g:279:4: ( LEFTSHIFT | RIGHTSHIFT ) additiveExpr[nc]
            			    {
            			    	// ExpressionParserv3.g:279:4: ( LEFTSHIFT | RIGHTSHIFT )
            			    	int alt15 = 2;
            			    	int LA15_0 = input.LA(1);

            			    	if ( (LA15_0 == LEFTSHIFT) )
            			    	{
            			    	    alt15 = 1;
            			    	}
            			    	else if ( (LA15_0 == RIGHTSHIFT) )
            			    	{
            			    	    alt15 = 2;
            			    	}
            			    	else 
            			    	{
            			    	    if (state.backtracking > 0) {state.failed = true; return retval;}
            			    	    NoViableAltException nvae_d15s0 =
            			    	        new NoViableAltException("", 15, 0, input);

            			    	    throw nvae_d15s0;
            			    	}
            			    	switch (alt15) 
            			    	{
            			    	    case 1 :
            			    	        // ExpressionParserv3.g:280:5: LEFTSHIFT
            			    	        {
            			    	        	LEFTSHIFT55=(IToken)Match(input,LEFTSHIFT,FOLLOW_LEFTSHIFT_in_shiftExpr981); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{LEFTSHIFT55_tree = (object)adaptor.Create(LEFTSHIFT55);
            			    	        		root_0 = (object)adaptor.BecomeRoot(LEFTSHIFT55_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.LeftShift; 
            			    	        	}

            			    	        }
            			    	        break;
            			    	    case 2 :
            			    	        // ExpressionParserv3.g:281:5: RIGHTSHIFT
            			    	        {
            			    	        	RIGHTSHIFT56=(IToken)Match(input,RIGHTSHIFT,FOLLOW_RIGHTSHIFT_in_shiftExpr993); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{RIGHTSHIFT56_tree = (object)adaptor.Create(RIGHTSHIFT56);
            			    	        		root_0 = (object)adaptor.BecomeRoot(RIGHTSHIFT56_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.RightShift; 
            			    	        	}

            			    	        }
            			    	        break;

            			    	}

            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		nc = new Expression(); 
            			    	}
            			    	PushFollow(FOLLOW_additiveExpr_in_shiftExpr1015);
            			    	additiveExpr57 = additiveExpr(nc);
            			    	state.followingStackPointer--;
            			    	if (state.failed) return retval;
            			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, additiveExpr57.Tree);
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// Records LeftShift or RightShift, whichever this pass
            			    		// matched.
            			    		expr.AddParentRightSibling(op, nc); 
            			    	}

            			    }
            			    break;

            			default:
            			    goto loop16;
            	    }
            	} while (true);

            	loop16:
            		;	// Stops C# compiler whining that label 'loop16' has no statements


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "shiftExpr"

    public class shiftExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "additiveExpr"
    // ExpressionParserv3.g:288:1: additiveExpr[Expression expr] : multiplicativeExpr[expr] ( ( ADD | SUBTRACT ) multiplicativeExpr[nc] )* ;
    public ExpressionParserv3Parser.additiveExpr_return additiveExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Multiplicative operands joined by ADD or SUBTRACT. A SUBTRACT after a complete operand
        // is binary here. A SUBTRACT at the start of an operand is taken by unaryExpr as negation,
        // so a SUBTRACT SUBTRACT b means a minus the negation of b.
        ExpressionParserv3Parser.additiveExpr_return retval = new ExpressionParserv3Parser.additiveExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken ADD59 = null;
        IToken SUBTRACT60 = null;
        ExpressionParserv3Parser.multiplicativeExpr_return multiplicativeExpr58 = default(ExpressionParserv3Parser.multiplicativeExpr_return);

        ExpressionParserv3Parser.multiplicativeExpr_return multiplicativeExpr61 = default(ExpressionParserv3Parser.multiplicativeExpr_return);


        object ADD59_tree=null;
        object SUBTRACT60_tree=null;
         Operator op = Operator.None; Expression nc = null; 
        try 
    	{
            // ExpressionParserv3.g:290:2: ( multiplicativeExpr[expr] ( ( ADD | SUBTRACT ) multiplicativeExpr[nc] )* )
            // ExpressionParserv3.g:291:3: multiplicativeExpr[expr] ( ( ADD | SUBTRACT ) multiplicativeExpr[nc] )*
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_multiplicativeExpr_in_additiveExpr1050);
            	multiplicativeExpr58 = multiplicativeExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, multiplicativeExpr58.Tree);
            	// ExpressionParserv3.g:292:3: ( ( ADD | SUBTRACT ) multiplicativeExpr[nc] )*
            	do 
            	{
            	    int alt18 = 2;
            	    int LA18_0 = input.LA(1);

            	    // ADD and SUBTRACT are the consecutive types 32 and 33.
            	    if ( ((LA18_0 >= ADD && LA18_0 <= SUBTRACT)) )
            	    {
            	        alt18 = 1;
            	    }


            	    switch (alt18) 
            		{
            			case 1 :
            			    // ExpressionParserv3.g:293:4: ( ADD | SUBTRACT ) multiplicativeExpr[nc]
            			    {
            			    	// ExpressionParserv3.g:293:4: ( ADD | SUBTRACT )
            			    	int alt17 = 2;
            			    	int LA17_0 = input.LA(1);

            			    	if ( (LA17_0 == ADD) )
            			    	{
            			    	    alt17 = 1;
            			    	}
            			    	else if ( (LA17_0 == SUBTRACT) )
            			    	{
            			    	    alt17 = 2;
            			    	}
            			    	else 
            			    	{
            			    	    if (state.backtracking > 0) {state.failed = true; return retval;}
            			    	    NoViableAltException nvae_d17s0 =
            			    	        new NoViableAltException("", 17, 0, input);

            			    	    throw nvae_d17s0;
            			    	}
            			    	switch (alt17) 
            			    	{
            			    	    case 1 :
            			    	        // ExpressionParserv3.g:294:5: ADD
            			    	        {
            			    	        	ADD59=(IToken)Match(input,ADD,FOLLOW_ADD_in_additiveExpr1063); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ADD59_tree = (object)adaptor.Create(ADD59);
            			    	        		// a ADD b SUBTRACT c gives (SUBTRACT (ADD a b) c),
            			    	        		// grouped left to right.
            			    	        		root_0 = (object)adaptor.BecomeRoot(ADD59_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.Add; 
            			    	        	}

            			    	        }
            			    	        break;
            			    	    case 2 :
            			    	        // ExpressionParserv3.g:295:5: SUBTRACT
            			    	        {
            			    	        	SUBTRACT60=(IToken)Match(input,SUBTRACT,FOLLOW_SUBTRACT_in_additiveExpr1076); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{SUBTRACT60_tree = (object)adaptor.Create(SUBTRACT60);
            			    	        		root_0 = (object)adaptor.BecomeRoot(SUBTRACT60_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.Subtract; 
            			    	        	}

            			    	        }
            			    	        break;

            			    	}

            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		nc = new Expression(); 
            			    	}
            			    	PushFollow(FOLLOW_multiplicativeExpr_in_additiveExpr1099);
            			    	multiplicativeExpr61 = multiplicativeExpr(nc);
            			    	state.followingStackPointer--;
            			    	if (state.failed) return retval;
            			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, multiplicativeExpr61.Tree);
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// Records Add or Subtract with this pass's right operand.
            			    		expr.AddParentRightSibling(op, nc); 
            			    	}

            			    }
            			    break;

            			default:
            			    goto loop18;
            	    }
            	} while (true);

            	loop18:
            		;	// Stops C# compiler whining that label 'loop18' has no statements


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "additiveExpr"

    public class additiveExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "multiplicativeExpr"
    // ExpressionParserv3.g:302:1: multiplicativeExpr[Expression expr] : unaryExpr[expr] ( ( MULTIPLY | DIVIDE | MODULO ) unaryExpr[nc] )* ;
    public ExpressionParserv3Parser.multiplicativeExpr_return multiplicativeExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Unary operands joined by MULTIPLY, DIVIDE or MODULO (types 34 to 36), grouped to the
        // left: a DIVIDE b MULTIPLY c is (a DIVIDE b) MULTIPLY c.
        ExpressionParserv3Parser.multiplicativeExpr_return retval = new ExpressionParserv3Parser.multiplicativeExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken MULTIPLY63 = null;
        IToken DIVIDE64 = null;
        IToken MODULO65 = null;
        ExpressionParserv3Parser.unaryExpr_return unaryExpr62 = default(ExpressionParserv3Parser.unaryExpr_return);

        ExpressionParserv3Parser.unaryExpr_return unaryExpr66 = default(ExpressionParserv3Parser.unaryExpr_return);


        object MULTIPLY63_tree=null;
        object DIVIDE64_tree=null;
        object MODULO65_tree=null;
         Operator op = Operator.None; Expression nc = null; 
        try 
    	{
            // ExpressionParserv3.g:304:2: ( unaryExpr[expr] ( ( MULTIPLY | DIVIDE | MODULO ) unaryExpr[nc] )* )
            // ExpressionParserv3.g:305:3: unaryExpr[expr] ( ( MULTIPLY | DIVIDE | MODULO ) unaryExpr[nc] )*
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_unaryExpr_in_multiplicativeExpr1134);
            	unaryExpr62 = unaryExpr(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, unaryExpr62.Tree);
            	// ExpressionParserv3.g:306:3: ( ( MULTIPLY | DIVIDE | MODULO ) unaryExpr[nc] )*
            	do 
            	{
            	    int alt20 = 2;
            	    int LA20_0 = input.LA(1);

            	    // Range test over types 34 to 36.
            	    if ( ((LA20_0 >= MULTIPLY && LA20_0 <= MODULO)) )
            	    {
            	        alt20 = 1;
            	    }


            	    switch (alt20) 
            		{
            			case 1 :
            			    // ExpressionParserv3.g:307:4: ( MULTIPLY | DIVIDE | MODULO ) unaryExpr[nc]
            			    {
            			    	// ExpressionParserv3.g:307:4: ( MULTIPLY | DIVIDE | MODULO )
            			    	int alt19 = 3;
            			    	switch ( input.LA(1) ) 
            			    	{
            			    	case MULTIPLY:
            			    		{
            			    	    alt19 = 1;
            			    	    }
            			    	    break;
            			    	case DIVIDE:
            			    		{
            			    	    alt19 = 2;
            			    	    }
            			    	    break;
            			    	case MODULO:
            			    		{
            			    	    alt19 = 3;
            			    	    }
            			    	    break;
            			    		default:
            			    		    if (state.backtracking > 0) {state.failed = true; return retval;}
            			    		    NoViableAltException nvae_d19s0 =
            			    		        new NoViableAltException("", 19, 0, input);

            			    		    throw nvae_d19s0;
            			    	}

            			    	switch (alt19) 
            			    	{
            			    	    case 1 :
            			    	        // ExpressionParserv3.g:308:5: MULTIPLY
            			    	        {
            			    	        	MULTIPLY63=(IToken)Match(input,MULTIPLY,FOLLOW_MULTIPLY_in_multiplicativeExpr1148); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{MULTIPLY63_tree = (object)adaptor.Create(MULTIPLY63);
            			    	        		root_0 = (object)adaptor.BecomeRoot(MULTIPLY63_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.Multiply; 
            			    	        	}

            			    	        }
            			    	        break;
            			    	    case 2 :
            			    	        // ExpressionParserv3.g:309:5: DIVIDE
            			    	        {
            			    	        	DIVIDE64=(IToken)Match(input,DIVIDE,FOLLOW_DIVIDE_in_multiplicativeExpr1161); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{DIVIDE64_tree = (object)adaptor.Create(DIVIDE64);
            			    	        		root_0 = (object)adaptor.BecomeRoot(DIVIDE64_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.Divide; 
            			    	        	}

            			    	        }
            			    	        break;
            			    	    case 3 :
            			    	        // ExpressionParserv3.g:310:5: MODULO
            			    	        {
            			    	        	MODULO65=(IToken)Match(input,MODULO,FOLLOW_MODULO_in_multiplicativeExpr1176); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{MODULO65_tree = (object)adaptor.Create(MODULO65);
            			    	        		root_0 = (object)adaptor.BecomeRoot(MODULO65_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.Modulo; 
            			    	        	}

            			    	        }
            			    	        break;

            			    	}

            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		nc = new Expression(); 
            			    	}
            			    	PushFollow(FOLLOW_unaryExpr_in_multiplicativeExpr1199);
            			    	unaryExpr66 = unaryExpr(nc);
            			    	state.followingStackPointer--;
            			    	if (state.failed) return retval;
            			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, unaryExpr66.Tree);
            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// Records Multiply, Divide or Modulo with the right operand.
            			    		expr.AddParentRightSibling(op, nc); 
            			    	}

            			    }
            			    break;

            			default:
            			    goto loop20;
            	    }
            	} while (true);

            	loop20:
            		;	// Stops C# compiler whining that label 'loop20' has no statements


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "multiplicativeExpr"

    public class multiplicativeExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "unaryExpr"
    // ExpressionParserv3.g:316:1: unaryExpr[Expression expr] : ( ( SUBTRACT | BITNOT | LOGICNOT ) unaryExpr[nc] | exponentialExpr[expr] );
    public ExpressionParserv3Parser.unaryExpr_return unaryExpr(Expression expr) // throws RecognitionException [1]
    {   
        // Prefix operators SUBTRACT, BITNOT and LOGICNOT, which may repeat; otherwise an
        // exponential expression. Unlike the binary levels, the operator is written directly onto
        // expr and the operand becomes its single child. There is no unary ADD, so an ADD where an
        // operand should start ends in NoViableAltException here.
        ExpressionParserv3Parser.unaryExpr_return retval = new ExpressionParserv3Parser.unaryExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken SUBTRACT67 = null;
        IToken BITNOT68 = null;
        IToken LOGICNOT69 = null;
        ExpressionParserv3Parser.unaryExpr_return unaryExpr70 = default(ExpressionParserv3Parser.unaryExpr_return);

        ExpressionParserv3Parser.exponentialExpr_return exponentialExpr71 = default(ExpressionParserv3Parser.exponentialExpr_return);


        object SUBTRACT67_tree=null;
        object BITNOT68_tree=null;
        object LOGICNOT69_tree=null;

        	Operator op = Operator.None;
        	// The operand holder exists before the decision but is used only by the operator
        	// branch.
        	Expression nc = new Expression();

        try 
    	{
            // ExpressionParserv3.g:320:2: ( ( SUBTRACT | BITNOT | LOGICNOT ) unaryExpr[nc] | exponentialExpr[expr] )
            int alt22 = 2;
            int LA22_0 = input.LA(1);

            // SUBTRACT (33), or BITNOT through LOGICNOT (37 to 38), selects the operator branch.
            // The second test lists every token that can start an exponential expression: ID,
            // INCREMENT through LPAREN (40 to 48), and KEYWORD.
            if ( (LA22_0 == SUBTRACT || (LA22_0 >= BITNOT && LA22_0 <= LOGICNOT)) )
            {
                alt22 = 1;
            }
            else if ( (LA22_0 == ID || (LA22_0 >= INCREMENT && LA22_0 <= LPAREN) || LA22_0 == KEYWORD) )
            {
                alt22 = 2;
            }
            else 
            {
                // This is where a missing operand is detected. In a ADD followed by EOF or RPAREN,
                // the token after ADD is in neither set. The resulting message quotes the
                // remaining text from this point.
                if (state.backtracking > 0) {state.failed = true; return retval;}
                NoViableAltException nvae_d22s0 =
                    new NoViableAltException("", 22, 0, input);

                throw nvae_d22s0;
            }
            switch (alt22) 
            {
                case 1 :
                    // ExpressionParserv3.g:321:4: ( SUBTRACT | BITNOT | LOGICNOT ) unaryExpr[nc]
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	// ExpressionParserv3.g:321:4: ( SUBTRACT | BITNOT | LOGICNOT )
                    	int alt21 = 3;
                    	switch ( input.LA(1) ) 
                    	{
                    	case SUBTRACT:
                    		{
                    	    alt21 = 1;
                    	    }
                    	    break;
                    	case BITNOT:
                    		{
                    	    alt21 = 2;
                    	    }
                    	    break;
                    	case LOGICNOT:
                    		{
                    	    alt21 = 3;
                    	    }
                    	    break;
                    		default:
                    		    if (state.backtracking > 0) {state.failed = true; return retval;}
                    		    NoViableAltException nvae_d21s0 =
                    		        new NoViableAltException("", 21, 0, input);

                    		    throw nvae_d21s0;
                    	}

                    	switch (alt21) 
                    	{
                    	    case 1 :
                    	        // ExpressionParserv3.g:322:5: SUBTRACT
                    	        {
                    	        	SUBTRACT67=(IToken)Match(input,SUBTRACT,FOLLOW_SUBTRACT_in_unaryExpr1236); if (state.failed) return retval;
                    	        	if ( state.backtracking == 0 )
                    	        	{SUBTRACT67_tree = (object)adaptor.Create(SUBTRACT67);
                    	        		root_0 = (object)adaptor.BecomeRoot(SUBTRACT67_tree, root_0);
                    	        	}
                    	        	if ( state.backtracking == 0 )
                    	        	{ 
                    	        		// Negate for a leading SUBTRACT. BITNOT and LOGICNOT map
                    	        		// to BitwiseNot and LogicalNot below.
                    	        		op = Operator.Negate; 
                    	        	}

                    	        }
                    	        break;
                    	    case 2 :
                    	        // ExpressionParserv3.g:323:5: BITNOT
                    	        {
                    	        	BITNOT68=(IToken)Match(input,BITNOT,FOLLOW_BITNOT_in_unaryExpr1248); if (state.failed) return retval;
                    	        	if ( state.backtracking == 0 )
                    	        	{BITNOT68_tree = (object)adaptor.Create(BITNOT68);
                    	        		root_0 = (object)adaptor.BecomeRoot(BITNOT68_tree, root_0);
                    	        	}
                    	        	if ( state.backtracking == 0 )
                    	        	{ 
                    	        		op = Operator.BitwiseNot; 
                    	        	}

                    	        }
                    	        break;
                    	    case 3 :
                    	        // ExpressionParserv3.g:324:5: LOGICNOT
                    	        {
                    	        	LOGICNOT69=(IToken)Match(input,LOGICNOT,FOLLOW_LOGICNOT_in_unaryExpr1261); if (state.failed) return retval;
                    	        	if ( state.backtracking == 0 )
                    	        	{LOGICNOT69_tree = (object)adaptor.Create(LOGICNOT69);
                    	        		root_0 = (object)adaptor.BecomeRoot(LOGICNOT69_tree, root_0);
                    	        	}
                    	        	if ( state.backtracking == 0 )
                    	        	{ 
                    	        		op = Operator.LogicalNot; 
                    	        	}

                    	        }
                    	        break;

                    	}

                    	PushFollow(FOLLOW_unaryExpr_in_unaryExpr1276);
                    	// The operand is again a unary expression, so stacked prefixes nest:
                    	// SUBTRACT LOGICNOT a gives Negate over LogicalNot over a. exponentialExpr
                    	// lies below this rule, so SUBTRACT a POWER b negates the whole power.
                    	unaryExpr70 = unaryExpr(nc);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, unaryExpr70.Tree);
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// Set only after the operand is complete, so the nesting matches the
                    		// source order of the prefixes.
                    		expr.Operation = op; expr.AddOperand(nc); 
                    	}

                    }
                    break;
                case 2 :
                    // ExpressionParserv3.g:330:4: exponentialExpr[expr]
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	PushFollow(FOLLOW_exponentialExpr_in_unaryExpr1287);
                    	exponentialExpr71 = exponentialExpr(expr);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, exponentialExpr71.Tree);

                    }
                    break;

            }
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "unaryExpr"

    public class unaryExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "exponentialExpr"
    // ExpressionParserv3.g:338:1: exponentialExpr[Expression expr] : ( prefixExpression[expr] | primaryExpression[expr] ) ( POWER exponentialExpr[nc] )? ;
    public ExpressionParserv3Parser.exponentialExpr_return exponentialExpr(Expression expr) // throws RecognitionException [1]
    {   
        // A base, then optionally POWER and another exponential expression. The base is either a
        // name-based form handled by prefixExpression (pre or post increment, plain or indexed
        // names) or a primary (literal, call, parenthesised expression). The exponent recurses
        // into this rule, so powers group to the right: a POWER b POWER c is a POWER (b POWER c).
        ExpressionParserv3Parser.exponentialExpr_return retval = new ExpressionParserv3Parser.exponentialExpr_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken POWER73 = null;
        ExpressionParserv3Parser.prefixExpression_return prefixExpression72 = default(ExpressionParserv3Parser.prefixExpression_return);

        ExpressionParserv3Parser.primaryExpression_return primaryExpression74 = default(ExpressionParserv3Parser.primaryExpression_return);

        ExpressionParserv3Parser.exponentialExpr_return exponentialExpr75 = default(ExpressionParserv3Parser.exponentialExpr_return);


        object POWER73_tree=null;
         // Holder for the exponent, created up front and used only if POWER follows.
         Expression nc = new Expression(); 
        try 
    	{
            // ExpressionParserv3.g:341:2: ( ( prefixExpression[expr] | primaryExpression[expr] ) ( POWER exponentialExpr[nc] )? )
            // ExpressionParserv3.g:342:3: ( prefixExpression[expr] | primaryExpression[expr] ) ( POWER exponentialExpr[nc] )?
            {
            	root_0 = (object)adaptor.GetNilNode();

            	// ExpressionParserv3.g:342:3: ( prefixExpression[expr] | primaryExpression[expr] )
            	int alt23 = 2;
            	switch ( input.LA(1) ) 
            	{
            	// INCREMENT or DECREMENT always means a prefixed name.
            	case INCREMENT:
            	case DECREMENT:
            		{
            	    alt23 = 1;
            	    }
            	    break;
            	case ID:
            		{
            	    int LA23_3 = input.LA(2);

            	    // After an ID, a token that can follow a name sends it to prefixExpression.
            	    // That includes LSQBRACKET, through the RPAREN..RSQBRACKET range, and
            	    // leftHandSide and arrayIdx then handle plain and indexed names. Only LPAREN
            	    // makes it a call, via primaryExpression and subsequenceCall.
            	    if ( (LA23_3 == EOF || (LA23_3 >= ASSIGN && LA23_3 <= MODULO) || (LA23_3 >= POWER && LA23_3 <= DECREMENT) || (LA23_3 >= RPAREN && LA23_3 <= RSQBRACKET) || LA23_3 == COMMA) )
            	    {
            	        alt23 = 1;
            	    }
            	    else if ( (LA23_3 == LPAREN) )
            	    {
            	        alt23 = 2;
            	    }
            	    else 
            	    {
            	        // Two adjacent names such as a b end here, because the token after the
            	        // first ID neither follows a name nor is LPAREN.
            	        if (state.backtracking > 0) {state.failed = true; return retval;}
            	        NoViableAltException nvae_d23s3 =
            	            new NoViableAltException("", 23, 2, input);

            	        throw nvae_d23s3;
            	    }
            	    }
            	    break;
            	// Literals, PI, parentheses and builtin keywords all belong to primaryExpression.
            	case DECINT:
            	case BININT:
            	case HEXINT:
            	case FLOAT:
            	case BOOL:
            	case PI:
            	case LPAREN:
            	case KEYWORD:
            		{
            	    alt23 = 2;
            	    }
            	    break;
            		default:
            		    if (state.backtracking > 0) {state.failed = true; return retval;}
            		    NoViableAltException nvae_d23s0 =
            		        new NoViableAltException("", 23, 0, input);

            		    throw nvae_d23s0;
            	}

            	switch (alt23) 
            	{
            	    case 1 :
            	        // ExpressionParserv3.g:343:4: prefixExpression[expr]
            	        {
            	        	PushFollow(FOLLOW_prefixExpression_in_exponentialExpr1316);
            	        	prefixExpression72 = prefixExpression(expr);
            	        	state.followingStackPointer--;
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, prefixExpression72.Tree);

            	        }
            	        break;
            	    case 2 :
            	        // ExpressionParserv3.g:349:4: primaryExpression[expr]
            	        {
            	        	PushFollow(FOLLOW_primaryExpression_in_exponentialExpr1323);
            	        	primaryExpression74 = primaryExpression(expr);
            	        	state.followingStackPointer--;
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, primaryExpression74.Tree);

            	        }
            	        break;

            	}

            	// ExpressionParserv3.g:352:3: ( POWER exponentialExpr[nc] )?
            	int alt24 = 2;
            	int LA24_0 = input.LA(1);

            	// Only POWER continues; otherwise the base alone is the result.
            	if ( (LA24_0 == POWER) )
            	{
            	    alt24 = 1;
            	}
            	switch (alt24) 
            	{
            	    case 1 :
            	        // ExpressionParserv3.g:353:4: POWER exponentialExpr[nc]
            	        {
            	        	POWER73=(IToken)Match(input,POWER,FOLLOW_POWER_in_exponentialExpr1337); if (state.failed) return retval;
            	        	if ( state.backtracking == 0 )
            	        	{POWER73_tree = (object)adaptor.Create(POWER73);
            	        		// POWER becomes the root above the base, and the recursively
            	        		// parsed exponent becomes its second child.
            	        		root_0 = (object)adaptor.BecomeRoot(POWER73_tree, root_0);
            	        	}
            	        	PushFollow(FOLLOW_exponentialExpr_in_exponentialExpr1349);
            	        	exponentialExpr75 = exponentialExpr(nc);
            	        	state.followingStackPointer--;
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, exponentialExpr75.Tree);
            	        	if ( state.backtracking == 0 )
            	        	{ 
            	        		// Records the power with the exponent in nc. Any powers nested in
            	        		// the exponent were already recorded inside nc by the recursive
            	        		// call.
            	        		expr.AddParentRightSibling(Operator.Exponent, nc); 
            	        	}

            	        }
            	        break;

            	}


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "exponentialExpr"

    public class exponentialExpr_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "prefixExpression"
    // ExpressionParserv3.g:364:1: prefixExpression[Expression expr] : ( ( INCREMENT | DECREMENT ) prefixExpression[nc] | postfixExpression[expr] );
    public ExpressionParserv3Parser.prefixExpression_return prefixExpression(Expression expr) // throws RecognitionException [1]
    {   
        // Any number of INCREMENT or DECREMENT prefixes before a postfix expression. Each prefix
        // writes its operator onto expr and puts the rest into a nested Expression, so INCREMENT
        // DECREMENT a gives PreIncrement over PreDecrement over a. Only a name may follow the
        // prefixes; a literal or parenthesis after INCREMENT ends in NoViableAltException.
        ExpressionParserv3Parser.prefixExpression_return retval = new ExpressionParserv3Parser.prefixExpression_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken INCREMENT76 = null;
        IToken DECREMENT77 = null;
        ExpressionParserv3Parser.prefixExpression_return prefixExpression78 = default(ExpressionParserv3Parser.prefixExpression_return);

        ExpressionParserv3Parser.postfixExpression_return postfixExpression79 = default(ExpressionParserv3Parser.postfixExpression_return);


        object INCREMENT76_tree=null;
        object DECREMENT77_tree=null;

        	Operator op = Operator.None;
        	Expression nc = new Expression();

        try 
    	{
            // ExpressionParserv3.g:368:2: ( ( INCREMENT | DECREMENT ) prefixExpression[nc] | postfixExpression[expr] )
            int alt26 = 2;
            int LA26_0 = input.LA(1);

            // INCREMENT and DECREMENT are the consecutive types 40 and 41.
            if ( ((LA26_0 >= INCREMENT && LA26_0 <= DECREMENT)) )
            {
                alt26 = 1;
            }
            else if ( (LA26_0 == ID) )
            {
                alt26 = 2;
            }
            else 
            {
                if (state.backtracking > 0) {state.failed = true; return retval;}
                NoViableAltException nvae_d26s0 =
                    new NoViableAltException("", 26, 0, input);

                throw nvae_d26s0;
            }
            switch (alt26) 
            {
                case 1 :
                    // ExpressionParserv3.g:369:4: ( INCREMENT | DECREMENT ) prefixExpression[nc]
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	// ExpressionParserv3.g:369:4: ( INCREMENT | DECREMENT )
                    	int alt25 = 2;
                    	int LA25_0 = input.LA(1);

                    	if ( (LA25_0 == INCREMENT) )
                    	{
                    	    alt25 = 1;
                    	}
                    	else if ( (LA25_0 == DECREMENT) )
                    	{
                    	    alt25 = 2;
                    	}
                    	else 
                    	{
                    	    if (state.backtracking > 0) {state.failed = true; return retval;}
                    	    NoViableAltException nvae_d25s0 =
                    	        new NoViableAltException("", 25, 0, input);

                    	    throw nvae_d25s0;
                    	}
                    	switch (alt25) 
                    	{
                    	    case 1 :
                    	        // ExpressionParserv3.g:370:5: INCREMENT
                    	        {
                    	        	INCREMENT76=(IToken)Match(input,INCREMENT,FOLLOW_INCREMENT_in_prefixExpression1386); if (state.failed) return retval;
                    	        	if ( state.backtracking == 0 )
                    	        	{INCREMENT76_tree = (object)adaptor.Create(INCREMENT76);
                    	        		root_0 = (object)adaptor.BecomeRoot(INCREMENT76_tree, root_0);
                    	        	}
                    	        	if ( state.backtracking == 0 )
                    	        	{ 
                    	        		op = Operator.PreIncrement; 
                    	        	}

                    	        }
                    	        break;
                    	    case 2 :
                    	        // ExpressionParserv3.g:371:5: DECREMENT
                    	        {
                    	        	DECREMENT77=(IToken)Match(input,DECREMENT,FOLLOW_DECREMENT_in_prefixExpression1398); if (state.failed) return retval;
                    	        	if ( state.backtracking == 0 )
                    	        	{DECREMENT77_tree = (object)adaptor.Create(DECREMENT77);
                    	        		root_0 = (object)adaptor.BecomeRoot(DECREMENT77_tree, root_0);
                    	        	}
                    	        	if ( state.backtracking == 0 )
                    	        	{ 
                    	        		op = Operator.PreDecrement; 
                    	        	}

                    	        }
                    	        break;

                    	}

                    	PushFollow(FOLLOW_prefixExpression_in_prefixExpression1413);
                    	// Recurses on this rule, not on unaryExpr, so a prefix can only be
                    	// followed by more prefixes or by a name.
                    	prefixExpression78 = prefixExpression(nc);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, prefixExpression78.Tree);
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// expr takes the prefix operator, and the nested part becomes its
                    		// single operand.
                    		expr.Operation = op; expr.AddOperand(nc); 
                    	}

                    }
                    break;
                case 2 :
                    // ExpressionParserv3.g:374:4: postfixExpression[expr]
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	PushFollow(FOLLOW_postfixExpression_in_prefixExpression1422);
                    	// No prefix: the name and any postfix operators are parsed straight into
                    	// expr.
                    	postfixExpression79 = postfixExpression(expr);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, postfixExpression79.Tree);

                    }
                    break;

            }
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "prefixExpression"

    public class prefixExpression_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "postfixExpression"
    // ExpressionParserv3.g:381:1: postfixExpression[Expression expr] : leftHandSide[expr] ( ( INCREMENT | DECREMENT ) )* ;
    public ExpressionParserv3Parser.postfixExpression_return postfixExpression(Expression expr) // throws RecognitionException [1]
    {   
        // A name or indexed element followed by any number of INCREMENT or DECREMENT tokens. For a
        // INCREMENT INCREMENT the loop runs twice, and each pass records PostIncrement on expr.
        ExpressionParserv3Parser.postfixExpression_return retval = new ExpressionParserv3Parser.postfixExpression_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken INCREMENT81 = null;
        IToken DECREMENT82 = null;
        ExpressionParserv3Parser.leftHandSide_return leftHandSide80 = default(ExpressionParserv3Parser.leftHandSide_return);


        object INCREMENT81_tree=null;
        object DECREMENT82_tree=null;
         Operator op = Operator.None; 
        try 
    	{
            // ExpressionParserv3.g:384:2: ( leftHandSide[expr] ( ( INCREMENT | DECREMENT ) )* )
            // ExpressionParserv3.g:385:3: leftHandSide[expr] ( ( INCREMENT | DECREMENT ) )*
            {
            	root_0 = (object)adaptor.GetNilNode();

            	PushFollow(FOLLOW_leftHandSide_in_postfixExpression1447);
            	// The operand is always an lvalue, because leftHandSide accepts only a name or an
            	// indexed element.
            	leftHandSide80 = leftHandSide(expr);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, leftHandSide80.Tree);
            	// ExpressionParserv3.g:386:3: ( ( INCREMENT | DECREMENT ) )*
            	do 
            	{
            	    int alt28 = 2;
            	    int LA28_0 = input.LA(1);

            	    // Range test over INCREMENT and DECREMENT, types 40 and 41.
            	    if ( ((LA28_0 >= INCREMENT && LA28_0 <= DECREMENT)) )
            	    {
            	        alt28 = 1;
            	    }


            	    switch (alt28) 
            		{
            			case 1 :
            			    // ExpressionParserv3.g:387:4: ( INCREMENT | DECREMENT )
            			    {
            			    	// ExpressionParserv3.g:387:4: ( INCREMENT | DECREMENT )
            			    	int alt27 = 2;
            			    	int LA27_0 = input.LA(1);

            			    	if ( (LA27_0 == INCREMENT) )
            			    	{
            			    	    alt27 = 1;
            			    	}
            			    	else if ( (LA27_0 == DECREMENT) )
            			    	{
            			    	    alt27 = 2;
            			    	}
            			    	else 
            			    	{
            			    	    if (state.backtracking > 0) {state.failed = true; return retval;}
            			    	    NoViableAltException nvae_d27s0 =
            			    	        new NoViableAltException("", 27, 0, input);

            			    	    throw nvae_d27s0;
            			    	}
            			    	switch (alt27) 
            			    	{
            			    	    case 1 :
            			    	        // ExpressionParserv3.g:388:5: INCREMENT
            			    	        {
            			    	        	INCREMENT81=(IToken)Match(input,INCREMENT,FOLLOW_INCREMENT_in_postfixExpression1457); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{INCREMENT81_tree = (object)adaptor.Create(INCREMENT81);
            			    	        		// Each postfix token becomes the root above what was
            			    	        		// parsed so far, so a INCREMENT DECREMENT yields
            			    	        		// (DECREMENT (INCREMENT a)).
            			    	        		root_0 = (object)adaptor.BecomeRoot(INCREMENT81_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.PostIncrement; 
            			    	        	}

            			    	        }
            			    	        break;
            			    	    case 2 :
            			    	        // ExpressionParserv3.g:389:5: DECREMENT
            			    	        {
            			    	        	DECREMENT82=(IToken)Match(input,DECREMENT,FOLLOW_DECREMENT_in_postfixExpression1469); if (state.failed) return retval;
            			    	        	if ( state.backtracking == 0 )
            			    	        	{DECREMENT82_tree = (object)adaptor.Create(DECREMENT82);
            			    	        		root_0 = (object)adaptor.BecomeRoot(DECREMENT82_tree, root_0);
            			    	        	}
            			    	        	if ( state.backtracking == 0 )
            			    	        	{ 
            			    	        		op = Operator.PostDecrement; 
            			    	        	}

            			    	        }
            			    	        break;

            			    	}

            			    	if ( state.backtracking == 0 )
            			    	{ 
            			    		// A postfix operator has no second operand, hence null. The
            			    		// call is made once per postfix token, in source order.
            			    		expr.AddParentRightSibling(op, null); 
            			    	}

            			    }
            			    break;

            			default:
            			    goto loop28;
            	    }
            	} while (true);

            	loop28:
            		;	// Stops C# compiler whining that label 'loop28' has no statements


            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "postfixExpression"

    public class postfixExpression_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "primaryExpression"
    // ExpressionParserv3.g:399:1: primaryExpression[Expression expr] : ( DECINT | BININT | HEXINT | FLOAT | BOOL | PI | builtinFcn[expr] | subsequenceCall[expr] | LPAREN expression[expr] RPAREN );
    public ExpressionParserv3Parser.primaryExpression_return primaryExpression(Expression expr) // throws RecognitionException [1]
    {   
        // Atoms: decimal, binary and hexadecimal integer literals, floating-point and boolean
        // literals, PI, builtin calls, subsequence calls and parenthesised expressions. Each
        // literal case turns expr into a Literal holding a converted value. One token chooses the
        // alternative. An ID is always treated as a call here, because exponentialExpr sends names
        // that are not followed by LPAREN elsewhere.
        ExpressionParserv3Parser.primaryExpression_return retval = new ExpressionParserv3Parser.primaryExpression_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken DECINT83 = null;
        IToken BININT84 = null;
        IToken HEXINT85 = null;
        IToken FLOAT86 = null;
        IToken BOOL87 = null;
        IToken PI88 = null;
        IToken LPAREN91 = null;
        IToken RPAREN93 = null;
        ExpressionParserv3Parser.builtinFcn_return builtinFcn89 = default(ExpressionParserv3Parser.builtinFcn_return);

        ExpressionParserv3Parser.subsequenceCall_return subsequenceCall90 = default(ExpressionParserv3Parser.subsequenceCall_return);

        ExpressionParserv3Parser.expression_return expression92 = default(ExpressionParserv3Parser.expression_return);


        object DECINT83_tree=null;
        object BININT84_tree=null;
        object HEXINT85_tree=null;
        object FLOAT86_tree=null;
        object BOOL87_tree=null;
        object PI88_tree=null;
        object LPAREN91_tree=null;
        object RPAREN93_tree=null;

        try 
    	{
            // ExpressionParserv3.g:403:2: ( DECINT | BININT | HEXINT | FLOAT | BOOL | PI | builtinFcn[expr] | subsequenceCall[expr] | LPAREN expression[expr] RPAREN )
            int alt29 = 9;
            switch ( input.LA(1) ) 
            {
            case DECINT:
            	{
                alt29 = 1;
                }
                break;
            case BININT:
            	{
                alt29 = 2;
                }
                break;
            case HEXINT:
            	{
                alt29 = 3;
                }
                break;
            case FLOAT:
            	{
                alt29 = 4;
                }
                break;
            case BOOL:
            	{
                alt29 = 5;
                }
                break;
            case PI:
            	{
                alt29 = 6;
                }
                break;
            case KEYWORD:
            	{
                alt29 = 7;
                }
                break;
            case ID:
            	{
                alt29 = 8;
                }
                break;
            case LPAREN:
            	{
                alt29 = 9;
                }
                break;
            	default:
            	    if (state.backtracking > 0) {state.failed = true; return retval;}
            	    NoViableAltException nvae_d29s0 =
            	        new NoViableAltException("", 29, 0, input);

            	    throw nvae_d29s0;
            }

            switch (alt29) 
            {
                case 1 :
                    // ExpressionParserv3.g:404:4: DECINT
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	DECINT83=(IToken)Match(input,DECINT,FOLLOW_DECINT_in_primaryExpression1504); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{DECINT83_tree = (object)adaptor.Create(DECINT83);
                    		// A literal token becomes the sole node of this rule's tree.
                    		root_0 = (object)adaptor.BecomeRoot(DECINT83_tree, root_0);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// The decimal text is passed unchanged to DataValue.ToBestInt.
                    		expr.Operation = Operator.Literal; expr.LiteralValue = DataValue.ToBestInt((DECINT83 != null ? DECINT83.Text : null)); 
                    		  
                    	}

                    }
                    break;
                case 2 :
                    // ExpressionParserv3.g:407:4: BININT
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	BININT84=(IToken)Match(input,BININT,FOLLOW_BININT_in_primaryExpression1517); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{BININT84_tree = (object)adaptor.Create(BININT84);
                    		root_0 = (object)adaptor.BecomeRoot(BININT84_tree, root_0);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// The first two characters of the token are skipped, and the rest is
                    		// read as base 2 into a UInt64, then turned back into decimal text for
                    		// ToBestInt. If the digits after those two characters are 101, the
                    		// value is 5 and "5" is passed on. More than 64 digits make Convert
                    		// throw OverflowException, which is not a RecognitionException, so
                    		// this rule's catch does not handle it.
                    		expr.Operation = Operator.Literal; expr.LiteralValue = DataValue.ToBestInt(Convert.ToUInt64((BININT84 != null ? BININT84.Text : null).Substring(2), 2).ToString()); 
                    		  
                    	}

                    }
                    break;
                case 3 :
                    // ExpressionParserv3.g:410:4: HEXINT
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	HEXINT85=(IToken)Match(input,HEXINT,FOLLOW_HEXINT_in_primaryExpression1530); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{HEXINT85_tree = (object)adaptor.Create(HEXINT85);
                    		root_0 = (object)adaptor.BecomeRoot(HEXINT85_tree, root_0);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// Same route in base 16. After the two skipped characters, ff becomes
                    		// 255 and the text "255" reaches ToBestInt. Digits beyond the UInt64
                    		// range throw OverflowException here too.
                    		expr.Operation = Operator.Literal; expr.LiteralValue = DataValue.ToBestInt(Convert.ToUInt64((HEXINT85 != null ? HEXINT85.Text : null).Substring(2), 16).ToString()); 
                    		  
                    	}

                    }
                    break;
                case 4 :
                    // ExpressionParserv3.g:413:4: FLOAT
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	FLOAT86=(IToken)Match(input,FLOAT,FOLLOW_FLOAT_in_primaryExpression1543); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{FLOAT86_tree = (object)adaptor.Create(FLOAT86);
                    		root_0 = (object)adaptor.BecomeRoot(FLOAT86_tree, root_0);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// Parsed with the invariant culture, so the decimal separator is
                    		// always a period, whatever culture the process runs under.
                    		expr.Operation = Operator.Literal; expr.LiteralValue = new DoubleValue(double.Parse((FLOAT86 != null ? FLOAT86.Text : null), System.Globalization.CultureInfo.InvariantCulture)); 
                    		  
                    	}

                    }
                    break;
                case 5 :
                    // ExpressionParserv3.g:416:4: BOOL
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	BOOL87=(IToken)Match(input,BOOL,FOLLOW_BOOL_in_primaryExpression1556); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{BOOL87_tree = (object)adaptor.Create(BOOL87);
                    		root_0 = (object)adaptor.BecomeRoot(BOOL87_tree, root_0);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// bool.Parse accepts true and false in any letter case. Other text
                    		// would throw FormatException, which the rule's catch does not handle.
                    		expr.Operation = Operator.Literal; expr.LiteralValue = new BooleanValue(bool.Parse((BOOL87 != null ? BOOL87.Text : null))); 
                    		  
                    	}

                    }
                    break;
                case 6 :
                    // ExpressionParserv3.g:419:4: PI
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	PI88=(IToken)Match(input,PI,FOLLOW_PI_in_primaryExpression1569); if (state.failed) return retval;
                    	if ( state.backtracking == 0 )
                    	{PI88_tree = (object)adaptor.Create(PI88);
                    		root_0 = (object)adaptor.BecomeRoot(PI88_tree, root_0);
                    	}
                    	if ( state.backtracking == 0 )
                    	{ 
                    		// PI carries no text value; the literal is Math.PI as a double.
                    		expr.Operation = Operator.Literal; expr.LiteralValue = new DoubleValue(Math.PI); 
                    		  
                    	}

                    }
                    break;
                case 7 :
                    // ExpressionParserv3.g:422:4: builtinFcn[expr]
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	PushFollow(FOLLOW_builtinFcn_in_primaryExpression1583);
                    	// A KEYWORD always starts a builtin function call, and builtinFcn writes
                    	// the function and its arguments into expr.
                    	builtinFcn89 = builtinFcn(expr);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, builtinFcn89.Tree);

                    }
                    break;
                case 8 :
                    // ExpressionParserv3.g:423:5: subsequenceCall[expr]
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	PushFollow(FOLLOW_subsequenceCall_in_primaryExpression1589);
                    	// An ID here must be followed by LPAREN, which subsequenceCall matches.
                    	// exponentialExpr only routes an ID here in that case.
                    	subsequenceCall90 = subsequenceCall(expr);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, subsequenceCall90.Tree);

                    }
                    break;
                case 9 :
                    // ExpressionParserv3.g:425:4: LPAREN expression[expr] RPAREN
                    {
                    	root_0 = (object)adaptor.GetNilNode();

                    	// Parentheses add no node to either result. The tokens are matched but not
                    	// added to the tree, and the inner expression fills the same expr that was
                    	// passed in, so grouping shows only in how the inner rules shaped expr.
                    	LPAREN91=(IToken)Match(input,LPAREN,FOLLOW_LPAREN_in_primaryExpression1595); if (state.failed) return retval;
                    	PushFollow(FOLLOW_expression_in_primaryExpression1598);
                    	expression92 = expression(expr);
                    	state.followingStackPointer--;
                    	if (state.failed) return retval;
                    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, expression92.Tree);
                    	// A missing RPAREN is reported through Match's recovery, after the inner
                    	// expression has already been written into expr.
                    	RPAREN93=(IToken)Match(input,RPAREN,FOLLOW_RPAREN_in_primaryExpression1601); if (state.failed) return retval;

                    }
                    break;

            }
            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "primaryExpression"

    public class primaryExpression_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "arrayIdx"
    // ExpressionParserv3.g:429:1: arrayIdx[Expression expr] : ID LSQBRACKET expression[nc] RSQBRACKET ;
    public ExpressionParserv3Parser.arrayIdx_return arrayIdx(Expression expr) // throws RecognitionException [1]
    {   
        // A name followed by one bracketed index expression. expr becomes an ArrayIndex with two
        // operands in fixed order: first a new Expression built from the name, then the index. In
        // the tree, LSQBRACKET is the root with the name and the index as its children; RSQBRACKET
        // adds no node.
        ExpressionParserv3Parser.arrayIdx_return retval = new ExpressionParserv3Parser.arrayIdx_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken ID94 = null;
        IToken LSQBRACKET95 = null;
        IToken RSQBRACKET97 = null;
        ExpressionParserv3Parser.expression_return expression96 = default(ExpressionParserv3Parser.expression_return);


        object ID94_tree=null;
        object LSQBRACKET95_tree=null;
        object RSQBRACKET97_tree=null;
         // Holds the index, which is a full expression and may itself contain assignments, calls
         // or further indexing.
         Expression nc = new Expression(); 
        try 
    	{
            // ExpressionParserv3.g:432:2: ( ID LSQBRACKET expression[nc] RSQBRACKET )
            // ExpressionParserv3.g:433:3: ID LSQBRACKET expression[nc] RSQBRACKET
            {
            	root_0 = (object)adaptor.GetNilNode();

            	ID94=(IToken)Match(input,ID,FOLLOW_ID_in_arrayIdx1628); if (state.failed) return retval;
            	if ( state.backtracking == 0 )
            	{ID94_tree = (object)adaptor.Create(ID94);
            		adaptor.AddChild(root_0, ID94_tree);
            	}
            	if ( state.backtracking == 0 )
            	{ 
            		// The name operand is added before the index is parsed, so the operands are
            		// always the name first and the index second.
            		expr.Operation = Operator.ArrayIndex; expr.AddOperand(new Expression((ID94 != null ? ID94.Text : null))); 
            	}
            	LSQBRACKET95=(IToken)Match(input,LSQBRACKET,FOLLOW_LSQBRACKET_in_arrayIdx1641); if (state.failed) return retval;
            	if ( state.backtracking == 0 )
            	{LSQBRACKET95_tree = (object)adaptor.Create(LSQBRACKET95);
            		// LSQBRACKET becomes the root above the name node already added.
            		root_0 = (object)adaptor.BecomeRoot(LSQBRACKET95_tree, root_0);
            	}
            	PushFollow(FOLLOW_expression_in_arrayIdx1647);
            	expression96 = expression(nc);
            	state.followingStackPointer--;
            	if (state.failed) return retval;
            	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, expression96.Tree);
            	if ( state.backtracking == 0 )
            	{ 
            		// Added before RSQBRACKET is matched, so if the bracket is missing, expr
            		// already holds both operands when the error is reported.
            		expr.AddOperand(nc); 
            	}
            	RSQBRACKET97=(IToken)Match(input,RSQBRACKET,FOLLOW_RSQBRACKET_in_arrayIdx1657); if (state.failed) return retval;

            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "arrayIdx"

    public class arrayIdx_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "builtinFcn"
    // ExpressionParserv3.g:439:1: builtinFcn[Expression expr] : KEYWORD LPAREN (nc= expression[nc] ( COMMA e= expression[nc] )* )? RPAREN ;
    public ExpressionParserv3Parser.builtinFcn_return builtinFcn(Expression expr) // throws RecognitionException [1]
    {   
        // A KEYWORD, then a parenthesised, possibly empty, comma-separated argument list. The
        // keyword text selects the Operator by name. Each argument is parsed into its own
        // Expression and appended to expr with AddOperand in source order, so two arguments give
        // two operands and an empty list gives none. Argument trees become children of the KEYWORD
        // node; parentheses and commas add no nodes.
        ExpressionParserv3Parser.builtinFcn_return retval = new ExpressionParserv3Parser.builtinFcn_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken KEYWORD98 = null;
        IToken LPAREN99 = null;
        IToken COMMA101 = null;
        IToken RPAREN103 = null;
        ExpressionParserv3Parser.expression_return first = default(ExpressionParserv3Parser.expression_return);

        ExpressionParserv3Parser.expression_return e = default(ExpressionParserv3Parser.expression_return);


        object KEYWORD98_tree=null;
        object LPAREN99_tree=null;
        object COMMA101_tree=null;
        object RPAREN103_tree=null;
         // Holder for the current argument. After each argument is appended it is replaced by a
         // new object, so no two operands share an instance.
         Expression nc = new Expression(); 
        try 
    	{
            // ExpressionParserv3.g:442:2: ( KEYWORD LPAREN (nc= expression[nc] ( COMMA e= expression[nc] )* )? RPAREN )
            // ExpressionParserv3.g:443:3: KEYWORD LPAREN (nc= expression[nc] ( COMMA e= expression[nc] )* )? RPAREN
            {
            	root_0 = (object)adaptor.GetNilNode();

            	KEYWORD98=(IToken)Match(input,KEYWORD,FOLLOW_KEYWORD_in_builtinFcn1684); if (state.failed) return retval;
            	if ( state.backtracking == 0 )
            	{KEYWORD98_tree = (object)adaptor.Create(KEYWORD98);
            		root_0 = (object)adaptor.BecomeRoot(KEYWORD98_tree, root_0);
            	}
            	if ( state.backtracking == 0 )
            	{ 
            		// Enum.Parse maps the keyword text to the Operator member of the same name,
            		// matching case exactly. Text that names no member throws ArgumentException,
            		// which is not a RecognitionException, so it propagates out of the rule.
            		expr.Operation = (Operator)Enum.Parse(typeof (Operator), (KEYWORD98 != null ? KEYWORD98.Text : null));   
            	}
            	LPAREN99=(IToken)Match(input,LPAREN,FOLLOW_LPAREN_in_builtinFcn1696); if (state.failed) return retval;
            	// ExpressionParserv3.g:446:3: (nc= expression[nc] ( COMMA e= expression[nc] )* )?
            	int alt31 = 2;
            	int LA31_0 = input.LA(1);

            	// The argument list is present only if the next token can start an expression.
            	// Otherwise, including an immediate RPAREN, the list is skipped and RPAREN is
            	// matched.
            	if ( (LA31_0 == ID || LA31_0 == SUBTRACT || (LA31_0 >= BITNOT && LA31_0 <= LOGICNOT) || (LA31_0 >= INCREMENT && LA31_0 <= LPAREN) || LA31_0 == KEYWORD) )
            	{
            	    alt31 = 1;
            	}
            	switch (alt31) 
            	{
            	    case 1 :
            	        // ExpressionParserv3.g:446:4: nc= expression[nc] ( COMMA e= expression[nc] )*
            	        {
            	        	PushFollow(FOLLOW_expression_in_builtinFcn1704);
            	        	first = expression(nc);
            	        	state.followingStackPointer--;
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, first.Tree);
            	        	if ( state.backtracking == 0 )
            	        	{ 
            	        		// Append first, then replace, because the appended object must not
            	        		// be reused for the next argument.
            	        		expr.AddOperand(nc); nc = new Expression(); 
            	        	}
            	        	// ExpressionParserv3.g:448:4: ( COMMA e= expression[nc] )*
            	        	do 
            	        	{
            	        	    int alt30 = 2;
            	        	    int LA30_0 = input.LA(1);

            	        	    // Each further argument must follow a COMMA. A trailing comma
            	        	    // before RPAREN fails, because no expression follows it.
            	        	    if ( (LA30_0 == COMMA) )
            	        	    {
            	        	        alt30 = 1;
            	        	    }


            	        	    switch (alt30) 
            	        		{
            	        			case 1 :
            	        			    // ExpressionParserv3.g:449:5: COMMA e= expression[nc]
            	        			    {
            	        			    	COMMA101=(IToken)Match(input,COMMA,FOLLOW_COMMA_in_builtinFcn1720); if (state.failed) return retval;
            	        			    	PushFollow(FOLLOW_expression_in_builtinFcn1723);
            	        			    	e = expression(nc);
            	        			    	state.followingStackPointer--;
            	        			    	if (state.failed) return retval;
            	        			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, e.Tree);
            	        			    	if ( state.backtracking == 0 )
            	        			    	{ 
            	        			    		expr.AddOperand(nc); nc = new Expression(); 
            	        			    	}

            	        			    }
            	        			    break;

            	        			default:
            	        			    goto loop30;
            	        	    }
            	        	} while (true);

            	        	loop30:
            	        		;	// Stops C# compiler whining that label 'loop30' has no statements


            	        }
            	        break;

            	}

            	// Closes the call. A missing or wrong token here is reported through Match's
            	// recovery.
            	RPAREN103=(IToken)Match(input,RPAREN,FOLLOW_RPAREN_in_builtinFcn1735); if (state.failed) return retval;

            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "builtinFcn"

    public class builtinFcn_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };


    // $ANTLR start "subsequenceCall"
    // ExpressionParserv3.g:455:1: subsequenceCall[Expression expr] : ID LPAREN (nc= expression[nc] ( COMMA e= expression[nc] )* )? RPAREN ;
    public ExpressionParserv3Parser.subsequenceCall_return subsequenceCall(Expression expr) // throws RecognitionException [1]
    {   
        // Same argument handling as builtinFcn, but the callee is an ID. expr becomes a
        // SubsequenceCall carrying the name through SetIdentifier, with one operand per argument
        // in source order.
        ExpressionParserv3Parser.subsequenceCall_return retval = new ExpressionParserv3Parser.subsequenceCall_return();
        retval.Start = input.LT(1);

        object root_0 = null;

        IToken ID104 = null;
        IToken LPAREN105 = null;
        IToken COMMA107 = null;
        IToken RPAREN109 = null;
        ExpressionParserv3Parser.expression_return first = default(ExpressionParserv3Parser.expression_return);

        ExpressionParserv3Parser.expression_return e = default(ExpressionParserv3Parser.expression_return);


        object ID104_tree=null;
        object LPAREN105_tree=null;
        object COMMA107_tree=null;
        object RPAREN109_tree=null;
         Expression nc = new Expression(); 
        try 
    	{
            // ExpressionParserv3.g:458:2: ( ID LPAREN (nc= expression[nc] ( COMMA e= expression[nc] )* )? RPAREN )
            // ExpressionParserv3.g:459:3: ID LPAREN (nc= expression[nc] ( COMMA e= expression[nc] )* )? RPAREN
            {
            	root_0 = (object)adaptor.GetNilNode();

            	ID104=(IToken)Match(input,ID,FOLLOW_ID_in_subsequenceCall1762); if (state.failed) return retval;
            	if ( state.backtracking == 0 )
            	{ID104_tree = (object)adaptor.Create(ID104);
            		root_0 = (object)adaptor.BecomeRoot(ID104_tree, root_0);
            	}
            	if ( state.backtracking == 0 )
            	{ 
            		// Unlike builtinFcn, the name is not checked against any list here; any ID is
            		// accepted as the callee.
            		expr.Operation = Operator.SubsequenceCall; expr.SetIdentifier((ID104 != null ? ID104.Text : null));
            	}
            	LPAREN105=(IToken)Match(input,LPAREN,FOLLOW_LPAREN_in_subsequenceCall1775); if (state.failed) return retval;
            	// ExpressionParserv3.g:463:3: (nc= expression[nc] ( COMMA e= expression[nc] )* )?
            	int alt33 = 2;
            	int LA33_0 = input.LA(1);

            	if ( (LA33_0 == ID || LA33_0 == SUBTRACT || (LA33_0 >= BITNOT && LA33_0 <= LOGICNOT) || (LA33_0 >= INCREMENT && LA33_0 <= LPAREN) || LA33_0 == KEYWORD) )
            	{
            	    alt33 = 1;
            	}
            	switch (alt33) 
            	{
            	    case 1 :
            	        // ExpressionParserv3.g:464:4: nc= expression[nc] ( COMMA e= expression[nc] )*
            	        {
            	        	PushFollow(FOLLOW_expression_in_subsequenceCall1782);
            	        	first = expression(nc);
            	        	state.followingStackPointer--;
            	        	if (state.failed) return retval;
            	        	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, first.Tree);
            	        	if ( state.backtracking == 0 )
            	        	{ 
            	        		// Same append-then-replace step as in builtinFcn.
            	        		expr.AddOperand(nc); nc = new Expression(); 
            	        	}
            	        	// ExpressionParserv3.g:466:4: ( COMMA e= expression[nc] )*
            	        	do 
            	        	{
            	        	    int alt32 = 2;
            	        	    int LA32_0 = input.LA(1);

            	        	    if ( (LA32_0 == COMMA) )
            	        	    {
            	        	        alt32 = 1;
            	        	    }


            	        	    switch (alt32) 
            	        		{
            	        			case 1 :
            	        			    // ExpressionParserv3.g:467:5: COMMA e= expression[nc]
            	        			    {
            	        			    	COMMA107=(IToken)Match(input,COMMA,FOLLOW_COMMA_in_subsequenceCall1799); if (state.failed) return retval;
            	        			    	PushFollow(FOLLOW_expression_in_subsequenceCall1802);
            	        			    	e = expression(nc);
            	        			    	state.followingStackPointer--;
            	        			    	if (state.failed) return retval;
            	        			    	if ( state.backtracking == 0 ) adaptor.AddChild(root_0, e.Tree);
            	        			    	if ( state.backtracking == 0 )
            	        			    	{ 
            	        			    		expr.AddOperand(nc); nc = new Expression(); 
            	        			    	}

            	        			    }
            	        			    break;

            	        			default:
            	        			    goto loop32;
            	        	    }
            	        	} while (true);

            	        	loop32:
            	        		;	// Stops C# compiler whining that label 'loop32' has no statements


            	        }
            	        break;

            	}

            	RPAREN109=(IToken)Match(input,RPAREN,FOLLOW_RPAREN_in_subsequenceCall1814); if (state.failed) return retval;

            }

            retval.Stop = input.LT(-1);

            if ( (state.backtracking == 0) )
            {	retval.Tree = (object)adaptor.RulePostProcessing(root_0);
            	adaptor.SetTokenBoundaries(retval.Tree, (IToken) retval.Start, (IToken) retval.Stop);}
        }

        catch (RecognitionException e1) 
    	{
            ReportError(e1);
            Recover(input,e1);
    	// Conversion of the second argument necessary, but harmless
    	retval.Tree = (object)adaptor.ErrorNode(input, (IToken) retval.Start, input.LT(-1), e1);

        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "subsequenceCall"

    public class subsequenceCall_return : ParserRuleReturnScope
    {
        private object tree;
        override public object Tree
        {
        	get { return tree; }
        	set { tree = (object) value; }
        }
    };

    // $ANTLR start synpred1_ExpressionParserv3
    public void synpred1_ExpressionParserv3_fragment() {
        // ExpressionParserv3.g:121:4: ( leftHandSide[null] assignmentOp )
        // ExpressionParserv3.g:121:5: leftHandSide[null] assignmentOp
        {
        	// Speculative check for a real assignment: an lvalue followed by an assignment
        	// operator; the right side is not examined. It passes null for expr, which works only
        	// because every action is skipped while backtracking is above zero.
        	PushFollow(FOLLOW_leftHandSide_in_synpred1_ExpressionParserv3116);
        	leftHandSide(null);
        	state.followingStackPointer--;
        	if (state.failed) return ;
        	PushFollow(FOLLOW_assignmentOp_in_synpred1_ExpressionParserv3119);
        	assignmentOp();
        	state.followingStackPointer--;
        	if (state.failed) return ;

        }
    }
    // $ANTLR end synpred1_ExpressionParserv3

    // $ANTLR start synpred2_ExpressionParserv3
    public void synpred2_ExpressionParserv3_fragment() {
        // ExpressionParserv3.g:130:4: ( conditionalExpr[null] assignmentOp )
        // ExpressionParserv3.g:131:4: conditionalExpr[null] assignmentOp
        {
        	// Speculative check used after synpred1 fails: any conditional expression followed by
        	// an assignment operator. If it succeeds, assignmentExpr takes its non-lvalue error
        	// case.
        	PushFollow(FOLLOW_conditionalExpr_in_synpred2_ExpressionParserv3146);
        	conditionalExpr(null);
        	state.followingStackPointer--;
        	if (state.failed) return ;
        	PushFollow(FOLLOW_assignmentOp_in_synpred2_ExpressionParserv3149);
        	assignmentOp();
        	state.followingStackPointer--;
        	if (state.failed) return ;

        }
    }
    // $ANTLR end synpred2_ExpressionParserv3

    // Delegated rules

   	public bool synpred2_ExpressionParserv3() 
   	{
   	    // Raising backtracking puts every rule into speculative mode: no tree nodes, no Expression
   	    // actions, and failures set state.failed instead of throwing.
   	    state.backtracking++;
   	    // Remembers the token position so the real parse can start again from the same token.
   	    int start = input.Mark();
   	    try 
   	    {
   	        synpred2_ExpressionParserv3_fragment(); // can never throw exception
   	    }
   	    catch (RecognitionException re) 
   	    {
   	        Console.Error.WriteLine("impossible: "+re);
   	    }
   	    // The result has to be read before failed is cleared below.
   	    bool success = !state.failed;
   	    // Rewinds, then restores backtracking and clears failed, so the parser state is back where
   	    // it was before the check and only the answer remains.
   	    input.Rewind(start);
   	    state.backtracking--;
   	    state.failed = false;
   	    return success;
   	}
   	public bool synpred1_ExpressionParserv3() 
   	{
   	    // Same steps as synpred2: raise backtracking, mark, try the fragment, read failed, rewind,
   	    // lower backtracking, clear failed. Nested predicates, such as those reached through
   	    // parentheses inside a speculative parse, each raise and lower the count by one, so the
   	    // outer level stays speculative.
   	    state.backtracking++;
   	    int start = input.Mark();
   	    try 
   	    {
   	        synpred1_ExpressionParserv3_fragment(); // can never throw exception
   	    }
   	    catch (RecognitionException re) 
   	    {
   	        Console.Error.WriteLine("impossible: "+re);
   	    }
   	    bool success = !state.failed;
   	    input.Rewind(start);
   	    state.backtracking--;
   	    // Clearing failed matters because the enclosing rule checks it after its next step; a
   	    // leftover true would abort a parse that actually succeeded.
   	    state.failed = false;
   	    return success;
   	}


 

    /// <summary>
    /// Follow sets: for each rule call or token match, the token types that may come next at that
    /// point. Rules push them with PushFollow before calling a sub-rule and pass them to Match, and
    /// the runtime uses them during recovery to decide which tokens to skip and where to stop. Each
    /// name pairs the element with the rule it appears in.
    /// </summary>
    public static readonly BitSet FOLLOW_expression_in_toplevelExpression74 = new BitSet(new ulong[]{0x0000000000000000UL});
    public static readonly BitSet FOLLOW_EOF_in_toplevelExpression78 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_assignmentExpr_in_expression90 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_leftHandSide_in_assignmentExpr125 = new BitSet(new ulong[]{0x000000000001FFE0UL});
    public static readonly BitSet FOLLOW_assignmentOp_in_assignmentExpr130 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_assignmentExpr_in_assignmentExpr135 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_conditionalExpr_in_assignmentExpr155 = new BitSet(new ulong[]{0x000000000001FFE0UL});
    public static readonly BitSet FOLLOW_assignmentOp_in_assignmentExpr161 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_conditionalExpr_in_assignmentExpr171 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_ID_in_leftHandSide184 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_arrayIdx_in_leftHandSide198 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_ASSIGN_in_assignmentOp226 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_POWASSIGN_in_assignmentOp238 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_MULASSIGN_in_assignmentOp249 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_DIVASSIGN_in_assignmentOp260 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_MODASSIGN_in_assignmentOp271 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_ADDASSIGN_in_assignmentOp282 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_SUBASSIGN_in_assignmentOp293 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_LEFTASSIGN_in_assignmentOp304 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_RIGHTASSIGN_in_assignmentOp315 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_ANDASSIGN_in_assignmentOp326 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_ORASSIGN_in_assignmentOp337 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_XORASSIGN_in_assignmentOp348 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_logicORExpr_in_conditionalExpr380 = new BitSet(new ulong[]{0x0000000000020002UL});
    public static readonly BitSet FOLLOW_QMARK_in_conditionalExpr390 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_expression_in_conditionalExpr402 = new BitSet(new ulong[]{0x0000000000040000UL});
    public static readonly BitSet FOLLOW_COLON_in_conditionalExpr411 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_conditionalExpr_in_conditionalExpr417 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_logicANDExpr_in_logicORExpr451 = new BitSet(new ulong[]{0x0000000000080002UL});
    public static readonly BitSet FOLLOW_LOGICOR_in_logicORExpr466 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_logicANDExpr_in_logicORExpr478 = new BitSet(new ulong[]{0x0000000000080002UL});
    public static readonly BitSet FOLLOW_bitORExpr_in_logicANDExpr514 = new BitSet(new ulong[]{0x0000000000100002UL});
    public static readonly BitSet FOLLOW_LOGICAND_in_logicANDExpr529 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_bitORExpr_in_logicANDExpr542 = new BitSet(new ulong[]{0x0000000000100002UL});
    public static readonly BitSet FOLLOW_bitXORExpr_in_bitORExpr580 = new BitSet(new ulong[]{0x0000000000200002UL});
    public static readonly BitSet FOLLOW_BITOR_in_bitORExpr594 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_bitXORExpr_in_bitORExpr607 = new BitSet(new ulong[]{0x0000000000200002UL});
    public static readonly BitSet FOLLOW_bitANDExpr_in_bitXORExpr646 = new BitSet(new ulong[]{0x0000000000400002UL});
    public static readonly BitSet FOLLOW_BITXOR_in_bitXORExpr660 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_bitANDExpr_in_bitXORExpr672 = new BitSet(new ulong[]{0x0000000000400002UL});
    public static readonly BitSet FOLLOW_equalityExpr_in_bitANDExpr710 = new BitSet(new ulong[]{0x0000000000800002UL});
    public static readonly BitSet FOLLOW_BITAND_in_bitANDExpr724 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_equalityExpr_in_bitANDExpr736 = new BitSet(new ulong[]{0x0000000000800002UL});
    public static readonly BitSet FOLLOW_comparisonExpr_in_equalityExpr772 = new BitSet(new ulong[]{0x0000000003000002UL});
    public static readonly BitSet FOLLOW_EQUAL_in_equalityExpr787 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_NOTEQUAL_in_equalityExpr800 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_comparisonExpr_in_equalityExpr823 = new BitSet(new ulong[]{0x0000000003000002UL});
    public static readonly BitSet FOLLOW_shiftExpr_in_comparisonExpr859 = new BitSet(new ulong[]{0x000000003C000002UL});
    public static readonly BitSet FOLLOW_LESS_in_comparisonExpr872 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_GREATER_in_comparisonExpr885 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_LESSEQ_in_comparisonExpr897 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_GREATEREQ_in_comparisonExpr910 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_shiftExpr_in_comparisonExpr933 = new BitSet(new ulong[]{0x000000003C000002UL});
    public static readonly BitSet FOLLOW_additiveExpr_in_shiftExpr969 = new BitSet(new ulong[]{0x00000000C0000002UL});
    public static readonly BitSet FOLLOW_LEFTSHIFT_in_shiftExpr981 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_RIGHTSHIFT_in_shiftExpr993 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_additiveExpr_in_shiftExpr1015 = new BitSet(new ulong[]{0x00000000C0000002UL});
    public static readonly BitSet FOLLOW_multiplicativeExpr_in_additiveExpr1050 = new BitSet(new ulong[]{0x0000000300000002UL});
    public static readonly BitSet FOLLOW_ADD_in_additiveExpr1063 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_SUBTRACT_in_additiveExpr1076 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_multiplicativeExpr_in_additiveExpr1099 = new BitSet(new ulong[]{0x0000000300000002UL});
    public static readonly BitSet FOLLOW_unaryExpr_in_multiplicativeExpr1134 = new BitSet(new ulong[]{0x0000001C00000002UL});
    public static readonly BitSet FOLLOW_MULTIPLY_in_multiplicativeExpr1148 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_DIVIDE_in_multiplicativeExpr1161 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_MODULO_in_multiplicativeExpr1176 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_unaryExpr_in_multiplicativeExpr1199 = new BitSet(new ulong[]{0x0000001C00000002UL});
    public static readonly BitSet FOLLOW_SUBTRACT_in_unaryExpr1236 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_BITNOT_in_unaryExpr1248 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_LOGICNOT_in_unaryExpr1261 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_unaryExpr_in_unaryExpr1276 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_exponentialExpr_in_unaryExpr1287 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_prefixExpression_in_exponentialExpr1316 = new BitSet(new ulong[]{0x0000008000000002UL});
    public static readonly BitSet FOLLOW_primaryExpression_in_exponentialExpr1323 = new BitSet(new ulong[]{0x0000008000000002UL});
    public static readonly BitSet FOLLOW_POWER_in_exponentialExpr1337 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_exponentialExpr_in_exponentialExpr1349 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_INCREMENT_in_prefixExpression1386 = new BitSet(new ulong[]{0x0000030000000010UL});
    public static readonly BitSet FOLLOW_DECREMENT_in_prefixExpression1398 = new BitSet(new ulong[]{0x0000030000000010UL});
    public static readonly BitSet FOLLOW_prefixExpression_in_prefixExpression1413 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_postfixExpression_in_prefixExpression1422 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_leftHandSide_in_postfixExpression1447 = new BitSet(new ulong[]{0x0000030000000002UL});
    public static readonly BitSet FOLLOW_INCREMENT_in_postfixExpression1457 = new BitSet(new ulong[]{0x0000030000000002UL});
    public static readonly BitSet FOLLOW_DECREMENT_in_postfixExpression1469 = new BitSet(new ulong[]{0x0000030000000002UL});
    public static readonly BitSet FOLLOW_DECINT_in_primaryExpression1504 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_BININT_in_primaryExpression1517 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_HEXINT_in_primaryExpression1530 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_FLOAT_in_primaryExpression1543 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_BOOL_in_primaryExpression1556 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_PI_in_primaryExpression1569 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_builtinFcn_in_primaryExpression1583 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_subsequenceCall_in_primaryExpression1589 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_LPAREN_in_primaryExpression1595 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_expression_in_primaryExpression1598 = new BitSet(new ulong[]{0x0002000000000000UL});
    public static readonly BitSet FOLLOW_RPAREN_in_primaryExpression1601 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_ID_in_arrayIdx1628 = new BitSet(new ulong[]{0x0004000000000000UL});
    public static readonly BitSet FOLLOW_LSQBRACKET_in_arrayIdx1641 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_expression_in_arrayIdx1647 = new BitSet(new ulong[]{0x0008000000000000UL});
    public static readonly BitSet FOLLOW_RSQBRACKET_in_arrayIdx1657 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_KEYWORD_in_builtinFcn1684 = new BitSet(new ulong[]{0x0001000000000000UL});
    public static readonly BitSet FOLLOW_LPAREN_in_builtinFcn1696 = new BitSet(new ulong[]{0x0033FF6200000010UL});
    public static readonly BitSet FOLLOW_expression_in_builtinFcn1704 = new BitSet(new ulong[]{0x0022000000000000UL});
    public static readonly BitSet FOLLOW_COMMA_in_builtinFcn1720 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_expression_in_builtinFcn1723 = new BitSet(new ulong[]{0x0022000000000000UL});
    public static readonly BitSet FOLLOW_RPAREN_in_builtinFcn1735 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_ID_in_subsequenceCall1762 = new BitSet(new ulong[]{0x0001000000000000UL});
    public static readonly BitSet FOLLOW_LPAREN_in_subsequenceCall1775 = new BitSet(new ulong[]{0x0033FF6200000010UL});
    public static readonly BitSet FOLLOW_expression_in_subsequenceCall1782 = new BitSet(new ulong[]{0x0022000000000000UL});
    public static readonly BitSet FOLLOW_COMMA_in_subsequenceCall1799 = new BitSet(new ulong[]{0x0011FF6200000010UL});
    public static readonly BitSet FOLLOW_expression_in_subsequenceCall1802 = new BitSet(new ulong[]{0x0022000000000000UL});
    public static readonly BitSet FOLLOW_RPAREN_in_subsequenceCall1814 = new BitSet(new ulong[]{0x0000000000000002UL});
    /// <summary>
    /// Follow sets for the elements inside the two predicate fragments. They are pushed during
    /// speculative parses too, but no recovery runs there, because failures only set state.failed.
    /// </summary>
    public static readonly BitSet FOLLOW_leftHandSide_in_synpred1_ExpressionParserv3116 = new BitSet(new ulong[]{0x000000000001FFE0UL});
    public static readonly BitSet FOLLOW_assignmentOp_in_synpred1_ExpressionParserv3119 = new BitSet(new ulong[]{0x0000000000000002UL});
    public static readonly BitSet FOLLOW_conditionalExpr_in_synpred2_ExpressionParserv3146 = new BitSet(new ulong[]{0x000000000001FFE0UL});
    public static readonly BitSet FOLLOW_assignmentOp_in_synpred2_ExpressionParserv3149 = new BitSet(new ulong[]{0x0000000000000002UL});

}
}

/*
 * Holds one node of an expression tree and turns that tree into runtime instructions. SetString
 * runs the ANTLR lexer and parser, which fill this node through ClearAll, AddOperand, SetOperands
 * and AddParentRightSibling. After a valid parse, each operand's text and offset are cached, so a
 * later change to an operand's string is spliced into every ancestor's string through change
 * events. Compiling makes two passes over the same tree: AllocateData creates literal, test and
 * conversion variables, then CompileExpression emits instructions and returns where each subtree's
 * value lives. GetDataType, GetOperatorSignatures, GetOpcode and TryGetOptimizedOpCode supply the
 * types and opcodes that compilation checks and emits.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using System.ComponentModel;
using System.Xml.Serialization;

using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ExpressionParser;
using NationalInstruments.VeriStand.Data;

using Antlr.Runtime;
using Antlr.Runtime.Tree;

using NationalInstruments.VeriStand.Internal;

#endregion

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// The expression class processes string representations of mathematical expressions and converts those
    /// strings to runtime opcodes.
    /// </summary>
    /// <remarks>
    /// The expression object understands and format of expression composed of numbers, identifiers, operators, and <see cref="SubsequenceCallStatement"/>s.  There are 4 kinds of expressions:
    /// 1). <b>Literal</b> expressions. Numbers (-100.0), strings ("valid"), and scope property identifiers (“System/Control Tasks/Single Control Task (EtherCAT)/controller/CTRL/Channels/X1”) are processed as literal expressions.
    /// 2). <b>Prefix</b> expressions. Used by some functions, prefix expressions are of the format "<b>identifier [ argument(s) ]</b>."  For example, the expression "SIN( x )" is made up of the identifer SIN and the expression x.  
    /// 3). <b>Infix</b> expressions are of the form "LHS op RHS"; where LHS is an expression representing the left hand side and RHS represents the right hand side and op is an operator or order of operations qualifier.  If the expression “Entry.NumThings * 10 / 3” were an infix expression, LHS is the expression “Entry.NumThings”, op is “*” and RHS is the expression “10/3”. Recursion works to simplify this more.  LHS is equal to "entry.NumThings" and RHS is equal to “10 / 3”. Recursively, LHS is an identifier and RHS is an infix expression with LHS equal to "10" and RHS equal to "3" and op equal to "/."  
    /// 4). <b>Post-fix</b> expression. These are single identifiers followed by an operator, e.g. (ident ++).
    ///  
    /// Expression uses Antlr for parsing and Expression builds the object representing the expression from a string.  Sepecific information about how the parser works is in Project.ExpressionParserv3.g, which is the file responsible for the construction of the parse tree for the expression object.<br/><b>
    /// Expression file format</b>
    /// <code>
    /// 1 + Sin( 3.14159/ 10 + " " )   
    /// 
    ///                    +
    ///                   / \
    ///                  1   \
    ///                       Sin
    ///                        |
    ///                         \
    ///                          +
    ///                         / \
    ///                        /   \
    ///                       /     " "
    ///                       / 
    ///                      /
    ///                     /10
    ///                    3/ 
    ///                    |
    ///                    3.14159 
    /// </code>
    /// </remarks>
    /// <example>
    /// Evaluating the mandelbrot set for a particular point.
    /// <code>
    ///  Expression iterate0ToConvergence = new Expression("
    ///  zx0 = x;
    ///  zx = 0;
    ///  zy = y;
    ///  zsqr = 0;
    ///  steps = 0;
    ///  hit = False;
    ///  WHILE( !hit )
    ///     { 
    ///     zx = zx0 ^2 - zy ^2 + x; 
    ///     zy = 2 * zx0 * zy + y; 
    ///     zsqr = zx ^2 + zy ^2; 
    ///     steps = steps + 1; 
    ///     IF ( zsqr &gt; steps || steps &gt; 10)
    ///         { 
    ///         normalVal = zsqr&lt;(steps+1)?0:1; 
    ///         hit = True; 
    ///         } 
    ///     zx0 = zx; 
    ///     }
    ///  SPAWN(runSomething, "Experiment", a, b, c);
    ///  q = &lt;DAQMXChannelName&gt;;
    ///  IF( readNewRow == True)
    ///     {
    ///     SeeIfWeCanGetAnythingFromDSC( "readNewRow3", 10 );
    ///     }
    ///  DSCreadNewRow = False;");
    /// </code>
    /// </example>
    public class Expression : Statement, IEquatable<Expression>
    {
        #region Fields

        /// <summary>
        /// Operands begin at child position zero, and the parallel caches childStrings and
        /// childOffsets are indexed from the same start, so cache position i belongs to operand i.
        /// Operands, SetOperands and the root lookup in SetString all pass this index.
        /// </summary>
        internal const int OPERANDS_START_INDEX = 0;

        /// <summary>
        /// Outcome of the last parse. While it is false, CompileExpression emits nothing for this
        /// node and reports ParseErrors instead.
        /// </summary>
        bool isValid;
        /// <summary>
        /// Lexer and parser messages from the last parse, joined by SetString; empty after a
        /// successful parse or a ClearAll.
        /// </summary>
        string parseErrors;
        /// <summary>
        /// Text of this node. The root keeps the whole input given to SetString, while each operand
        /// holds only the slice of that input that its tokens cover, as set by
        /// PopulateCachedStrings.
        /// </summary>
        string expressionString;
        /// <summary>
        /// Text of each operand as last copied into this node's string. OperandStringChanged needs
        /// the old length to know how much of expressionString to cut out when that operand
        /// changes.
        /// </summary>
        List<string> childStrings;
        /// <summary>
        /// Start of each operand's text within expressionString, counted from this node's first
        /// character. OperandStringChanged shifts these when an earlier operand's text grows or
        /// shrinks.
        /// </summary>
        List<int> childOffsets;
        /// <summary>
        /// Non-null only while CompileExpression runs on this node. It collects postfix increment
        /// and decrement instructions from direct operands, so they are emitted after this node's
        /// own instruction.
        /// </summary>
        List<Instruction> postEvalOperations;
        /// <summary>
        /// Kind of node; it chooses the branch taken in GetDataType, GetOpcode, AllocateData and
        /// CompileExpression.
        /// </summary>
        Operator operation;
        /// <summary>
        /// Name used by Identifier nodes to look up a variable and by SubsequenceCall nodes to find
        /// the called sequence.
        /// </summary>
        string identifier;
        /// <summary>
        /// Value of a Literal node. Its type drives GetDataType and the variable created for it in
        /// AllocateData, and ClearAll resets it to a VoidValue.
        /// </summary>
        DataValue literalValue;

        #endregion

        #region C'tors, D'tors, Serializaiton
        /// <summary>
        /// Constructor
        /// </summary>
        public Expression()
        {
            // A new node starts with empty text, no operator and empty operand caches.
            // literalValue stays unset until ClearAll or a parse assigns it.
            expressionString = string.Empty;
            
            // by default we are valid.
            isValid = true;
            // Uid is taken from a resource key, the same for every expression built this way.
            Uid = ResXKeys.Expression;
            parseErrors = string.Empty;
            childStrings = new List<string>();
            childOffsets = new List<int>();
            operation = Operator.None;
            identifier = string.Empty;
            // Every constructor hooks the Children collection, so a replaced child's text is
            // spliced into this node's string by OperandChanged.
            SetupEventHandling();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node"></param>
        public Expression(Expression node)
            : base(node)
        {
            // deep copy nodes.
            expressionString = node.ExpressionString;

            // State is copied straight into the fields, so no change notifications are raised
            // while the copy is built.
            isValid = node.isValid;

            parseErrors = node.parseErrors;

            // The caches get their own lists, so later splicing in one node does not shift offsets
            // stored in the other.
            childStrings = new List<string>(node.childStrings);

            childOffsets = new List<int>(node.childOffsets);

            operation = node.Operation;
            identifier = node.Identifier;
            literalValue = node.LiteralValue;

            SetupEventHandling();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="expressionString"></param>
        /// <param name="validExpression"></param>
        /// <param name="parseErrors"></param>
        public Expression(string expressionString, out bool validExpression, out string parseErrors)
            : this()
        {
            // SetString throws ArgumentNullException on null. Any other text, even unparsable
            // text, returns normally, and its outcome is passed back through the out parameters.
            SetString(expressionString);
            // Read after SetString has finished, so these reflect the parse just done, not the
            // defaults from the chained constructor.
            validExpression = IsValid;
            parseErrors = ParseErrors;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="expressionString"></param>
        public Expression(string expressionString)
            : this()
        {
            // Invalid text does not throw here; callers must check IsValid and ParseErrors
            // afterwards.
            SetString(expressionString);
        }
        #endregion

        #region Accessors/Mutators
        
        /// <summary>
        /// Gets Or Sets the string representing this expression
        /// </summary>
        [PropertyUIDisplayAttribute("Expression")]
        public string ExpressionString
        {
            get { return expressionString; }
            set
            {
                // The before-and-after check sits in a finally block, so a change of text made
                // before SetString throws still raises ExpressionString. SetString also raises its
                // own notification when the text changes.
                string before = ExpressionString;
                try
                {
                    SetString(value);
                }
                finally
                {
                    if (ExpressionString != before)
                        OnPropertyChanged(this, new PropertyChangedEventArgs("ExpressionString"));               
                }
            }
        }

        /// <summary>
        /// The identifier used in the expression.
        /// </summary>
        [XmlIgnore]
        public string Identifier
        {
            get
            {
                // Read-only to callers. Within this class, only SetIdentifier and ClearAll change
                // it on this node.
                return identifier;
            }
        }

        /// <summary>
        /// Gets Or Sets the Operator that this expression represents.
        /// </summary>
        [XmlIgnore]
        internal Operator Operation
        {
            get
            {
                return operation;
            }
            set
            {
                // Notifies only on a real change, so setting the same operator twice raises at
                // most one event.
                if (operation != value)
                {
                    operation = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Operation"));
                }
            }
        }

        /// <summary>
        /// Gets Or Sets the literal. This is hidden serializtion because the Literal Value is serialized
        /// using the LiteralValue.Value property.  This preserves the data type. This should not be set
        /// unless parsing or Operation is set to Literal.
        /// </summary>
        [XmlIgnore]
        internal DataValue LiteralValue
        {
            get { return literalValue; }
            set 
            {
                // Unlike Operation, this raises LiteralValue on every assignment, even when the
                // same value is set again.
                literalValue = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("LiteralValue"));
            }
        }

        /// <summary>
        /// A read-only property containing the operands to this expression.  These operands may not represent 
        /// all of the members in <code>Children</code>  Some children may be used as intermediary values and
        /// will not be included in this array.
        /// </summary>
        [XmlIgnore]
        public Expression[] Operands
        {
            get
            {
                // A fresh array is built on each read. Callers that remove children while looping,
                // as AddParentRightSibling does, therefore walk a snapshot, while code that
                // indexes Operands[i] in a loop rebuilds the array on every access.
                List<Expression> operands = new List<Expression>();
                
                foreach (Expression child in GetChildren(OPERANDS_START_INDEX))
                {
                    operands.Add(child);
                }
                
                // The array's order is the child order, which is also the order of childStrings
                // and childOffsets.
                return operands.ToArray();
            }
        }

        /// <summary>
        /// A bool representing whether the expression is currently valid.
        /// </summary>
        [XmlIgnore]
        public bool IsValid
        {
            get
            {
                return isValid;
            }
        }

        /// <summary>
        /// Returns any errors encountered while attempting to set the expression string.
        /// </summary>
        [XmlIgnore]
        public string ParseErrors
        {
            get
            {
                return parseErrors;
            }
        }

        #endregion

        /// <summary>
        /// A readable represent of the expression object.
        /// </summary>
        /// <returns>The expression string represented by this object.</returns>
        public override string ToString()
        {
            // Returns the cached text. The fault case of CompileExpression builds a conversion
            // variable name from this, which matches the name AllocateData built from
            // ExpressionString.
            return ExpressionString;
        }

        /// <summary>
        /// Sets whether the object is still valid and notifies observers.
        /// </summary>
        /// <param name="newIsValid">The new value to set IsValid to.</param>
        internal void SetIsValid(bool newIsValid)
        {
            // Raises IsValid only when the value actually changes.
            if (isValid != newIsValid)
            {
                isValid = newIsValid;
                OnPropertyChanged(this, new PropertyChangedEventArgs("IsValid"));
            }
        }

        /// <summary>
        /// Sets the parse error and notifies observers.
        /// </summary>
        /// <param name="newParseError">The new parse error to set.</param>
        internal void SetParseErrors(string newParseError)
        {
            // Raises ParseErrors only when the text actually changes.
            if (parseErrors != newParseError)
            {
                parseErrors = newParseError;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ParseErrors"));
            }
        }

        /// <summary>
        /// Sets the expression by specifying an expression string.
        /// </summary>
        /// <param name="expression">An expression string in the format understood by Sequence Toolkit expressions</param>
        /// <exception cref="ArgumentNullException">If the expression is null.</exception>
        public void SetString(string expression)
        {
            // Checked before any state changes, so a null argument leaves the current tree, text
            // and validity as they were.
            if (expression == null)
            {
                throw new ArgumentNullException("expression", "The expression cannot be null");
            }

            // Captured so that a single ExpressionString notification can be raised at the end,
            // and only if the text differs.
            string before = ExpressionString;

            // antlr v3
            ExpressionParserv3Lexer lex = new ExpressionParserv3Lexer(new ANTLRStringStream(expression));
            // The parser reads from this token stream. The same stream later supplies token
            // offsets to PopulateCachedStrings.
            CommonTokenStream tokens = new CommonTokenStream(lex);
            ExpressionParserv3Parser parser = new ExpressionParserv3Parser(tokens);

            // The parser builds its result into this object, adding operands and setting the
            // operator through the internal methods. The old operands, operator, identifier and
            // literal must be cleared first, or they would mix with the new tree.
            this.ClearAll();

            // parse the expression string.
            ExpressionParserv3Parser.toplevelExpression_return rootElement = parser.toplevelExpression(this);

            // The node for this expression is the first child of the returned root. The result is
            // null when the parser produced no tree or the root has no children, and
            // PopulateCachedStrings then returns without touching the caches.
            CommonTree tree = rootElement.Tree == null ||
                ((CommonTree)rootElement.Tree).Children == null ? null :
                (CommonTree)((CommonTree)rootElement.Tree).Children[OPERANDS_START_INDEX];
            List<string> errors = new List<string>();
            // Both stages must succeed; an error from either the lexer or the parser marks the
            // whole expression invalid.
            if (lex.Valid && parser.Valid)
            {
                SetIsValid(true);
                SetParseErrors(string.Empty);
            }
            else
            {
                SetIsValid(false);

                errors.AddRange(lex.Errors);
                errors.AddRange(parser.Errors);

                // The result starts with a line break, and messages are separated by a comma and a
                // line break. For two messages x and y, it is a line break, x, a comma, a line
                // break, then y.
                SetParseErrors("\r\n" + string.Join(",\r\n", errors.ToArray()));
            }
            // Token list used to turn each tree node's token indexes into character offsets in the
            // input.
            IList iTokens = tokens.GetTokens();

            //We want to set the string from above since the lexer and parser seem to trip over spaces in identifiers.

            // We should only want to set this when the expression is, in fact, valid.  Otherwise we cannot trust the results of
            // the parsing. (tree construction).
            expressionString = expression;
            // The root is passed false, so its text stays the full input, including any characters
            // outside the tokens of the root tree; only operands are narrowed to their token
            // spans. Invalid input keeps the zero offsets left by AddOperand.
            if (IsValid == true)
            {
                PopulateCachedStrings(tree, expression, iTokens, false);
            }

            if (ExpressionString != before)
                OnPropertyChanged(this, new PropertyChangedEventArgs("ExpressionString"));
        }

        /// <summary>
        /// Populates the cached strings for children and possibly for this expression.
        /// </summary>
        /// <param name="tree">The tree node to get the children from.</param>
        /// <param name="Expression">The actual expression string that was used to generate this tree.  This may be dropped.</param>
        /// <param name="tokens">The list of tokens that were used in generating this tree.</param>
        /// <param name="updateExpressionString">The value of whether or not to update the expression string instance member.</param>
        private void PopulateCachedStrings(CommonTree tree, string Expression, IList tokens, bool updateExpressionString)
        {
            // A null tree, from an empty or failed parse, leaves the caches as they are.
            if (tree == null)
                return;

            // Positions are the tokens' offsets into the whole input, so a formula written over
            // several lines slices correctly.
            int start = ((CommonToken)tokens[tree.TokenStartIndex]).StartIndex;
            // The end is exclusive: one past the last token's last character. Example: in "a +
            // foo", the token "foo" starts at offset 4, so end = 7.
            int end = ((CommonToken)tokens[tree.TokenStopIndex]).StopIndex + 1;

            // Only operands narrow their text. For input "a + foo", the operand "foo" spans
            // offsets 4 to 7 and takes Substring(4, 3).
            if (updateExpressionString == true)
            {
                expressionString = Expression.Substring(start, end - start);
            }

            // Relies on the tree's children lining up one to one, in order, with the operands the
            // parser added. Position i is used for the tree child, for Operands[i] and for both
            // caches.
            for (int i = 0; i < tree.ChildCount; i++)
            {
                CommonTree child = (CommonTree)tree.Children[i];

                // Recursion runs first, so each operand's text is final before the parent copies
                // it into childStrings on the next line.
                Operands[i].PopulateCachedStrings(child, Expression, tokens, true);
                childStrings[i] = Operands[i].ExpressionString;
                // A child's offset is stored relative to this node's start, which is the base
                // OperandStringChanged uses. Example: a node starting at offset 2 with a child at
                // offset 6 gives offset 4.
                childOffsets[i] = ((CommonToken)tokens[child.TokenStartIndex]).StartIndex - start;
            }
        }


        /// <summary>
        /// Adds a sub-expression to this object.
        /// </summary>
        /// <param name="Operand">The operand to add.</param>
        internal void AddOperand(Expression Operand)
        {
            // Used while the parser builds the tree: the operand joins Children, and this node
            // starts listening for its text changes.
            AppendChild(Operand);
            Operand.PropertyChanged += new PropertyChangedEventHandler(OperandStringChanged);

            // We only want to cache the string for the node that has been added.
            // This method is called to build up an expression by the parser and we haven't
            // seen the rest of the expression yet.  Caching it for all parents would be inefficent
            // and not correct.  We know that the parent's string will be invalid at this point.
            childStrings.Add(Operand.ExpressionString);
            // Placeholder offset; PopulateCachedStrings replaces it after a valid parse.
            childOffsets.Add(0);
        }

        /// <summary>
        /// Clears out all Operators, Operands, and the undelying mathematical expression.
        /// </summary>
        internal void ClearAll()
        {
            // Resets through Operation, so listeners see the change, and through SetOperands,
            // which also unhooks every old child and empties both caches.
            Operation = Operator.None;
            SetOperands(new Expression[] { });
            identifier = string.Empty;
            LiteralValue = new VoidValue();

            // These fields are reset without notification. SetString then calls SetIsValid and
            // SetParseErrors, which raise events only when the final values differ from these
            // resets.
            isValid = true;
            parseErrors = string.Empty;
        }

        /// <summary>
        /// Used by the parser during parsing. The right sibling of this expression will be added. The sibling
        /// will be added as a child to a newly create parent node. This parent node will also take this expressions
        /// place is the parent's child nodes. The newly created node will use the parent information from the
        /// current node (which will become the left child and be positioned to the left of the <c>rightChildExpression</c>.
        /// </summary>
        /// <param name="op">The new parent node's operation.</param>
        /// <param name="rightChildExpression">The current nodes right sibling.</param>
        internal void AddParentRightSibling(Operator op, Expression rightChildExpression)
        {
            // Used by the parser when a binary operator follows an already parsed operand. This
            // node keeps its place in its own parent and becomes the new operator node, while its
            // old content moves into donorNode as the left operand. Example: node "a" followed by
            // "+ b" becomes an Add node with operands a and b.
            Expression donorNode = new Expression();

            donorNode.operation = operation;
            donorNode.identifier = identifier;

            // The literal moves to the donor, and this node's own literal is reset, so the value
            // is not held by both nodes.
            DataValue tmpDV = literalValue;
            literalValue = new VoidValue();
            donorNode.LiteralValue = tmpDV;

            // Operands returns a snapshot, so removing each child inside the loop does not disturb
            // the enumeration.
            foreach (Expression child in Operands)
            {
                RemoveChild(child);

                // The child is unhooked from this node before the donor hooks it, so its text
                // changes reach only the donor.
                child.PropertyChanged -= new PropertyChangedEventHandler(OperandStringChanged);
                donorNode.AddOperand(child);
            }

            // Clears the old operator and identifier, and empties the caches that still described
            // the moved operands.
            ClearAll();

            // Set through the property, so listeners learn the node's new operator.
            Operation = op;
            AddOperand(donorNode);
            // With no right operand, the new node has the donor as its only operand.
            if (rightChildExpression != null)
            {
                AddOperand(rightChildExpression);
            }
        }

        /// <summary>
        /// Sets the operand expression of this node. This function is intended to be used by the parser.
        /// </summary>
        /// <param name="newOperands">List of new expressions to use as operands.</param>
        internal void SetOperands(Expression[] newOperands)
        {
            // Every current child is unhooked first, so a removed child can no longer push text
            // changes into this node.
            foreach (Expression child in Children)
            {
                child.PropertyChanged -= new PropertyChangedEventHandler(OperandStringChanged);
            }

            ClearChildren(OPERANDS_START_INDEX);

            childStrings.Clear();
            childOffsets.Clear();
            // A null array leaves the node with no operands, the same as an empty one.
            if (newOperands != null)
            {
                foreach (Expression op in newOperands)
                {
                    AppendChild(op);
                    childStrings.Add(op.ExpressionString);
                    // Offsets start at zero until PopulateCachedStrings sets them after a valid
                    // parse.
                    childOffsets.Add(0);
                    op.PropertyChanged += new PropertyChangedEventHandler(OperandStringChanged);
                }
            }
        }

        /// <summary>
        /// Causes the expression logic tree to allocate data for its literals.
        /// </summary>
        /// <param name="compiler">The compiler used when compiling.</param>
        internal override void AllocateData(Compiler compiler)
        {
            // First compile pass, which must finish before CompileExpression. Literal nodes create
            // the variables that CompileExpression later finds by name, a conditional reserves the
            // test variable its test result is written to, and fault reserves a conversion
            // variable for its second operand.
            switch (Operation)
            {
                case Operator.Literal:
                    {
                        try
                        {
                            // The variable is named after the literal's source text, so every
                            // literal with the same text is looked up under one name. An
                            // ArgumentException here is caught, and allocation goes on with the
                            // operands.
                            compiler.CreateVariable(LiteralValue.Type, ExpressionString, LiteralValue.Size, 0, LiteralValue);
                        }
                        catch (ArgumentException)
                        {
                            
                        }
                        break;
                    }
                
                case Operator.Conditional:
                    {
                        // The Conditional case of CompileExpression writes its test into
                        // Compiler.TestVariableName, the variable reserved here.
                        compiler.RequestTestVariable();
                        break;
                    }
                
                case Operator.fault:
                    {
                        // Only a fault call with exactly two scalar operands of different types
                        // needs this; a matching pair, or an array on either side, creates
                        // nothing.
                        if (Operands.Length == 2)
                        {
                            // If the types don't match, we may need to do some casting to make them match.
                            DataValue operand1Type = Operands[0].GetDataType(compiler);
                            DataValue operand2Type = Operands[1].GetDataType(compiler);
                            
                            if (operand1Type.Type != operand2Type.Type
                                && operand1Type.Type != DataType.Cluster
                                && operand2Type.Type != DataType.Cluster)
                            {
                                // Example: for operands ctrl of type I32 and 1.5 of type DBL, the
                                // name is "$1.5_AsI32$". The fault case of CompileExpression
                                // rebuilds this same name to find the variable and converts the
                                // second operand into it.
                                string name = string.Format(System.Globalization.CultureInfo.InvariantCulture, "${0}_As{1}$", Operands[1].ExpressionString, operand1Type.Type.ToString());
                                
                                try
                                {
                                    compiler.CreateVariable(operand1Type.Type, name, operand1Type.Size, 0, operand1Type);
                                }
                                catch (ArgumentException)
                                {
                                    
                                }
                            }
                        }

                        break;
                    }
            }

            // Recurses into every operand after this node, whatever its operator, so nested
            // literals and conditionals also get their variables.
            foreach (Expression operand in Operands)
            {
                operand.AllocateData(compiler);
            }
        }

        /// <summary>
        /// Compiles a Expression 
        /// </summary>
        /// <param name="compiler">The compiler context which caried which instruction to execute and manages the data.</param>
        internal override void Compile(Compiler compiler)
        {
            // Statement entry point. The node's position is pushed on the compiler around
            // compilation, and the empty destination lets the expression choose where any result
            // goes; the returned index is dropped.
            compiler.PushChild(Index);
            CompileExpression(compiler, string.Empty);
            compiler.PopChild();
        }

        /// <summary>
        /// Compiles this node of the expression tree.  If destinationVariable is not null or empty string, the output ops will be a store.
        /// If destinationVariable is null or empty string, the output (if necessary) will be placed in a temp file and the name will be set into destinationVariable.  
        /// </summary>
        /// <param name="compiler">The <see cref="Compiler"/> object to use during compilation.</param>
        /// <param name="destinationVariable">The name of where the expression must be compiled to or &quot;&quot; if no value needs 
        /// to be produced (e.g. assignment)</param>
        /// <returns>The index of where this expression was compiled to.</returns>
        internal long CompileExpression(Compiler compiler, string destinationVariable)
        {
            DataSpaceIndexEntry unused;
            // Overload for callers that need only the location, not the type entry describing it.
            return CompileExpression(compiler, destinationVariable, out unused);
        }

        /// <summary>
        /// Compiles this node of the expression tree.  If destinationVariable is not null or empty string, the output ops will be a store.
        /// If destinationVariable is null or empty string, the output (if necessary) will be placed in a temp file and the name will be set into destinationVariable.  
        /// </summary>
        /// <param name="compiler">The <see cref="Compiler"/> object to use during compilation.</param>
        /// <param name="destinationVariable">The name of where the expression must be compiled to or &quot;&quot; if no value needs 
        /// to be produced (e.g. assignment)</param>
        /// <param name="info">Information about the output index and type of the variable compiled.</param>
        /// <returns></returns>
        internal long CompileExpression(Compiler compiler, string destinationVariable, out DataSpaceIndexEntry info)
        {
            // An invalid node emits no instructions. -1 is the location every branch uses for no
            // value, and callers carry on compiling after the reported event.
            if (IsValid == false)
            {
                compiler.ReportEvent(CompilationEvent.InvalidExpression(this, ParseErrors));
                info = new DataSpaceIndexEntry(string.Empty, DataType.Void, -1, -1, 0, new VoidValue());
                return -1;
            }

            // Created before any operand is compiled, because a postfix operand adds its deferred
            // instruction to its parent's list through AddPostEvalInstruction. Each nested call
            // creates its own list.
            postEvalOperations = new List<Instruction>();
            long destinationIndex;
            switch (Operation)
            {
                case Operator.None:
                    {
                        // An empty node yields no value and emits no instruction.
                        info = new DataSpaceIndexEntry(string.Empty, DataType.Void, -1, -1, 0, new VoidValue());
                        destinationIndex = -1;
                        break;
                    }
              
                case Operator.Literal:
                    {
                        try 
	                    {
                            // Finds the variable AllocateData created under the literal's text. If
                            // it is missing, as when AllocateData did not run, the node is
                            // reported as undeclared and yields -1.
                            destinationIndex = compiler.RequestExistingVariable(ExpressionString, out info);
	                    }
	                    catch (ArgumentException)
	                    {
                            compiler.ReportEvent(CompilationEvent.VariableUndeclared(this, ExpressionString));
                            info = new DataSpaceIndexEntry(Identifier, DataType.Void, -1, -1, 0, new VoidValue());
                            destinationIndex = -1;
	                    }
                        break;
                    }
                
                case Operator.Identifier:
                    {
                        try
                        {
                            // The identifier's own variable is the result, so no instruction is
                            // emitted. A variable of Void type is reported because it has no value
                            // to read.
                            destinationIndex = compiler.RequestExistingVariable(Identifier, out info);
                            
                            if (info.type == DataType.Void)
                            {
                                compiler.ReportEvent(CompilationEvent.VoidUsedAsValue(this));
                            }
                        }
                        catch (ArgumentException)
                        {
                            compiler.ReportEvent(CompilationEvent.VariableUndeclared(this, Identifier));
                            info = new DataSpaceIndexEntry(Identifier, DataType.Void, -1, -1, 0, new VoidValue());
                            destinationIndex = -1;
                        }
                        break;
                    }
                
                case Operator.ArrayIndex:
                    {
                        DataSpaceIndexEntry arrayInfo = new DataSpaceIndexEntry(string.Empty, DataType.Void, -1, -1, 0, new VoidValue());
                        DataSpaceIndexEntry indexInfo;
                        long arrayIndex = -1;
                        
                        // The array operand is compiled first. If its flags do not mark an array,
                        // indexing a scalar is reported, and compilation still continues.
                        arrayIndex = Operands[0].CompileExpression(compiler, string.Empty, out arrayInfo);
                        if ((arrayInfo.flags & DataSpaceIndexEntry.IS_ARRAY) == 0)
                        {
                            compiler.ReportEvent(CompilationEvent.IndexingScalar(this));
                        }

                        string tmpDest;
                        DataValue tempDataType = DataValue.GetDataValueOfType(arrayInfo.type);
                        // The element goes into a temporary created with Compiler.FlagReference
                        // and typed by the array entry's type, which holds the element type.
                        long destination = compiler.RequestTempVariable(out tmpDest, tempDataType.Type, tempDataType.Size, Compiler.FlagReference, tempDataType);

                        // The index is compiled after the temporary is requested, then checked
                        // against the four integer types; a DBL index, for example, is reported.
                        long indexIndex = Operands[1].CompileExpression(compiler, string.Empty, out indexInfo);

                        // check the type of the index (should be int)
                        if (indexInfo.type != DataType.I32 && indexInfo.type != DataType.U32
                            && indexInfo.type != DataType.I64 && indexInfo.type != DataType.U64)
                        {
                            compiler.ReportEvent(CompilationEvent.NonIntegerArrayIndex(this));
                        }

                        // Operands in order: the element temporary, the array location and the
                        // index location.
                        compiler.AddInstruction(new Instruction(string.Empty, OpCode.arrayidx, (int)destination, (int)arrayIndex, (int)indexIndex));

                        // Looked up again by name to fill info with the temporary's entry.
                        destinationIndex = compiler.RequestExistingVariable(tmpDest, out info);
                        break;
                    }
                
                case Operator.Assign:
                case Operator.PowerAssign:
                case Operator.MultiplyAssign:
                case Operator.DivideAssign:
                case Operator.ModuloAssign:
                case Operator.AddAssign:
                case Operator.SubtractAssign:
                case Operator.LeftShiftAssign:
                case Operator.RightShiftAssign:
                case Operator.ANDAssign:
                case Operator.ORAssign:
                case Operator.XORAssign:
                    {
                        // The target is compiled first. Its location becomes the result, and for
                        // compound forms it is also the left input.
                        destinationIndex = Operands[0].CompileExpression(compiler, string.Empty, out info);
                        DataValue controlTarget = Operands[0].GetDataType(compiler);
                        DataValue assignFrom = Operands[1].GetDataType(compiler);
                        // Assigning to an array as a whole is reported as assignment to a
                        // non-lvalue.
                        if (controlTarget.Type == DataType.Cluster)
                        {
                            compiler.ReportEvent(CompilationEvent.AssignmentToNonLValue(Operands[0]));
                        }

                        // For plain Assign, GetOpcode returns noop when the right side is a
                        // computed expression, and assign or convert when it is a simple value.
                        // Compound forms give their arithmetic opcode, which TryGetOptimizedOpCode
                        // may narrow, for example add to add_dbl when target and source are both
                        // DBL.
                        OpCode oc = GetOpcode(compiler);
                        TryGetOptimizedOpCode(ref oc, info.type, info.type, assignFrom.Type);
                        // Passthrough: the right side is compiled with the target's name as
                        // destination, so it writes its result straight into the target. Example:
                        // for "x = a + b", the Add node stores into x with no extra copy. If the
                        // target did not resolve, the right side is still compiled so that its own
                        // errors are reported.
                        if (oc == OpCode.noop) // it is a passthrough
                        {
                            if (0 > destinationIndex)
                            {
                                Operands[1].CompileExpression(compiler, string.Empty);
                            }
                            else
                            {
                                Operands[1].CompileExpression(compiler, info.name);
                            }
                        }
                        else
                        {
                            // A simple source needs one copy from the right side's location into
                            // the target: assign when the types match, convert when they differ.
                            if (oc == OpCode.assign || oc == OpCode.convert)
                            {
                                long src = Operands[1].CompileExpression(compiler, string.Empty);
                                compiler.AddInstruction(new Instruction(string.Empty, oc, (int)destinationIndex, (int)src, 0));
                            }
                            else
                            {
                                // Compound form: target = target op source, so "x += 2" emits add
                                // with the target as both destination and left input.
                                long src2 = Operands[1].CompileExpression(compiler, string.Empty);
                                compiler.AddInstruction(new Instruction(string.Empty, oc, (int)destinationIndex, (int)destinationIndex, (int)src2));
                            }
                        }
                        break;
                    }
                
                case Operator.SubsequenceCall:
                    {
                        RealTimeSequenceInfo subSeqInfo;
                        // A negative index means no sequence has that name; the call then yields
                        // no value and emits nothing.
                        long subsequenceIndex = compiler.FindSequenceByName(Identifier, out subSeqInfo);
                        if (subsequenceIndex < 0) // not a declared sequence
                        {
                            compiler.ReportEvent(CompilationEvent.AliasDoesNotExist(this));
                            destinationIndex = -1;
                            info = new DataSpaceIndexEntry(string.Empty, DataType.Void, -1, -1, 0, new VoidValue());
                        }
                        else
                        {
                            // A wrong argument count is reported, but compilation continues.
                            // Arguments past the parameter list are checked against a Void
                            // parameter type.
                            if (subSeqInfo.ParameterCount != Operands.Length)
                            {
                                compiler.ReportEvent(CompilationEvent.WrongNumberOfArguments(this, subSeqInfo.ParameterCount, Operands.Length));
                            }

                            // Holds the final location of each accepted argument, in argument
                            // order, for the argument assignments emitted after PushDS.
                            List<long> args = new List<long>();

                            foreach (Expression arg in Operands)
                            {
                                DataValue expressionType = arg.GetDataType(compiler);
                                DataValue paramType;
                                bool byRef;
                                // arg.Index is the argument's position among this node's operands,
                                // which selects the matching parameter.
                                if (arg.Index < subSeqInfo.Sequence.Variables.Parameters.Variables.Length)
                                {
                                    paramType = subSeqInfo.Sequence.Variables.Parameters.Variables[arg.Index].DefaultValue;
                                    byRef = subSeqInfo.Sequence.Variables.Parameters.Variables[arg.Index].EvaluationMethod == EvaluationMethod.ByReference;
                                }
                                else
                                {
                                    paramType = new VoidValue();
                                    byRef = false;
                                }

                                // Only identifiers and array elements count as storage that a
                                // by-reference parameter can be bound to.
                                bool argIsLVal = arg.Operation == Operator.Identifier || arg.Operation == Operator.ArrayIndex; 

                                DataSpaceIndexEntry argumentInfo;
                                
                                long argIndex = arg.CompileExpression(compiler, string.Empty, out argumentInfo);

                                // An array parameter needs an array argument with the same element
                                // type. A mismatch is reported, and the argument is skipped
                                // without adding anything to args.
                                if (paramType.Type == DataType.Cluster)
                                {
                                    if (expressionType.Type != DataType.Cluster)
                                    {
                                        compiler.ReportEvent(CompilationEvent.ScalarPassedAsArray(arg));
                                        continue;
                                    }

                                    DataValueArray paramDVA = paramType as DataValueArray;
                                    DataValueArray expressionDVA = expressionType as DataValueArray;
                                    if (paramDVA.ChildType != expressionDVA.ChildType)
                                    {
                                        compiler.ReportEvent(CompilationEvent.ArrayParameterTypeMismatch(arg, paramDVA.ChildType, expressionDVA.ChildType));
                                        continue;
                                    }
                                }
                                else
                                {
                                    // A scalar parameter refuses an array argument outright.
                                    if (expressionType.Type == DataType.Cluster)
                                    {
                                        compiler.ReportEvent(CompilationEvent.ArrayPassedAsScalar(arg));
                                        continue;
                                    }

                                    // A conversion is needed when the types differ, or when a
                                    // by-reference parameter receives something that is not an
                                    // lvalue. A by-reference lvalue of the wrong type is an error;
                                    // every other case converts into a temporary of the
                                    // parameter's type and passes the temporary. Example: a
                                    // by-value DBL parameter given an I32 variable n gets a DBL
                                    // temporary, a convert from n, and the temporary's location.
                                    if (paramType.Type != expressionType.Type || (byRef && !argIsLVal))
                                    {
                                        if (byRef && argIsLVal)
                                        {
                                            // error
                                            compiler.ReportEvent(CompilationEvent.ReferenceParameterTypeMismatch(arg, paramType.Type, expressionType.Type));
                                            continue;
                                        }
                                        else
                                        {
                                            string destinationVarForConvertedSource;
                                            long convertedParamIndex = compiler.RequestTempVariable(out destinationVarForConvertedSource, paramType.Type, paramType.Size, 0, paramType);
                                            compiler.AddInstruction(new Instruction(string.Empty, OpCode.convert, (int)convertedParamIndex, (int)argIndex));
                                            argIndex = convertedParamIndex;
                                        }
                                    }
                                }
                                args.Add(argIndex);
                            }

                            // The callee's data space is pushed before the arguments are assigned
                            // into it and before the call, so this emission order must stay as it
                            // is.
                            compiler.AddInstruction(Instruction.PushDS(string.Empty, (int)subsequenceIndex));

                            // Argument slots are numbered from 2 upward, in the order the
                            // arguments were added to args.
                            int argCounter = 2;
                            foreach (long arg in args)
                            {
                                compiler.AddInstruction(Instruction.ArgumentAssign(string.Empty, argCounter, (int)arg));
                                argCounter++;
                            }

                            // The call comes after every argument assignment, so the callee starts
                            // with all accepted arguments in place.
                            compiler.AddInstruction(Instruction.Call(string.Empty, (int)subsequenceIndex));

                            DataSpaceIndexEntry info2 = null;
                            destinationIndex = -1;
                            // Without a destination from the caller, a temporary of this call's
                            // result type, taken from GetDataType, holds the return value.
                            if (string.IsNullOrEmpty(destinationVariable))
                            {
                                DataValue resultType = GetDataType(compiler);
                                destinationIndex = compiler.RequestTempVariable(out destinationVariable, resultType.Type, resultType.Size, 0, resultType);
                            }

                            destinationIndex = compiler.RequestExistingVariable(destinationVariable, out info2);

                            string destinationVariableNonDeclared = destinationVariable;
                            long destinationIndexNonDeclared = destinationIndex;
                            // When the callee's declared return type differs from the
                            // destination's type, the return value lands in a temporary of the
                            // return type and is then converted. Example: a callee returning I32
                            // into a DBL destination gives ReturnAssign into an I32 temporary,
                            // followed by a convert into the DBL variable.
                            DataValue returnValueTypeDV = subSeqInfo.Sequence.Variables.ReturnType.DefaultValue;
                            if (returnValueTypeDV.Type != info2.type)
                            {
                                destinationIndexNonDeclared = compiler.RequestTempVariable(out destinationVariableNonDeclared, returnValueTypeDV.Type, returnValueTypeDV.Size, 0, returnValueTypeDV);
                            }
                            compiler.AddInstruction(Instruction.ReturnAssign(string.Empty, (int)destinationIndexNonDeclared));
                            if (destinationIndexNonDeclared != destinationIndex)
                            {
                                compiler.AddInstruction(new Instruction(string.Empty, OpCode.convert, (int)destinationIndex, (int)destinationIndexNonDeclared));
                            }
                            // Read again so that info describes the final destination.
                            destinationIndex = compiler.RequestExistingVariable(destinationVariable, out info);
                        }
                        break;
                    }
                
                case Operator.Conditional:
                    {
                        // A conditional needs exactly a test, a true branch and a false branch;
                        // any other count yields no value and emits nothing.
                        if (Operands.Length != 3)
                        {
                            destinationIndex = -1;
                            info = new DataSpaceIndexEntry(string.Empty, DataType.Void, -1, 0, 0, new VoidValue());
                            compiler.ReportEvent(CompilationEvent.WrongNumberOfOperands(this, 3, Operands.Length));
                        }
                        else
                        {
                            // Type problems are reported but do not stop code generation. The test
                            // must be Boolean, both branches must share a type, and for arrays
                            // they must also share an element type.
                            if (Operands[0].GetDataType(compiler).Type != DataType.Boolean)
                            {                            
                                compiler.ReportEvent(CompilationEvent.InvalidTestExpressionType(this, Operands[0]));
                            }

                            DataValue operand1Type = Operands[1].GetDataType(compiler);        
                            DataValue operand2Type = Operands[2].GetDataType(compiler);      
                            if (operand1Type.Type != operand2Type.Type)
                            {
                                compiler.ReportEvent(CompilationEvent.ConditionalExpressionTypeMismatch(this));                            
                            }

                            if (operand1Type.Type == DataType.Cluster)
                            {
                                DataValueArray array1 = (DataValueArray)operand1Type;
                                DataValueArray array2 = (DataValueArray)operand2Type;

                                if (array1.ChildType != array2.ChildType)
                                {
                                    compiler.ReportEvent(CompilationEvent.ConditionalExpressionTypeMismatch(this));
                                }
                            }

                            DataSpaceIndexEntry info2 = null;
                            destinationIndex = -1;
                            // Both branches are compiled to the same destination; without one, a
                            // temporary of the conditional's type from GetDataType is used.
                            if (string.IsNullOrEmpty(destinationVariable))
                            {
                                DataValue resultType = GetDataType(compiler);
                                destinationIndex = compiler.RequestTempVariable(out destinationVariable, resultType.Type, resultType.Size, 0, resultType);
                            }

                            destinationIndex = compiler.RequestExistingVariable(destinationVariable, out info2);

                            DataSpaceIndexEntry destInfoOp1;
                            
                            // The test result goes into the variable reserved by
                            // RequestTestVariable in AllocateData. That is why AllocateData must
                            // run before Compile for a Conditional.
                            long destIndxOp1 = Operands[0].CompileExpression(compiler, Compiler.TestVariableName, out destInfoOp1);
                            
                            // Emitted with a placeholder target of -1 that is patched once the
                            // start of the false branch is known. The layout is: test,
                            // branch-if-not to F, true branch, branch to End, F: false branch,
                            // End.
                            Instruction skipTrueCondition = Instruction.BranchIfNot(string.Empty, -1, (int)destIndxOp1);
                            compiler.AddInstruction(skipTrueCondition);

                            // Operands that compute a value write into the destination directly.
                            // An identifier or literal returns its own location instead, so a
                            // convert copies it into the destination.
                            long destinationOfOp2 = Operands[1].CompileExpression(compiler, destinationVariable, out info);
                            
                            //if they were not moved in order to end up in the right location, move them now.
                            if (destinationOfOp2 != destinationIndex)
                            {
                                compiler.AddInstruction(new Instruction(string.Empty, OpCode.convert, (int)destinationIndex, (int)destinationOfOp2));
                            }
                            
                            // branch to the end at the end of the true statement.
                            Instruction branch = Instruction.Branch(string.Empty, -1);
                            // Also emitted with a placeholder. It is patched after the false
                            // branch, so the true branch jumps past that code, and the
                            // branch-if-not lands on the instruction right after this one.
                            compiler.AddInstruction(branch);

                            // increment the program counter for the false condition.
                            skipTrueCondition.operand1 = (uint)compiler.InstructionCount;

                            // After this call, info describes the false branch's result.
                            long destinationOfOp3 = Operands[2].CompileExpression(compiler, destinationVariable, out info);
                            
                            //if they were not moved in order to end up in the right location, move them now.
                            if (destinationOfOp3 != destinationIndex)
                            {
                                compiler.AddInstruction(new Instruction(string.Empty, OpCode.convert, (int)destinationIndex, (int)destinationOfOp3));
                            }

                            //increment the program count... for a branch to the end
                            branch.operand1 = (uint)compiler.InstructionCount;
                        }

                        break;
                    }
                
                case Operator.fault:
                    {
                        // The result location is prepared before the operands are compiled. A
                        // missing destination gets a temporary of fault's Boolean type.
                        destinationIndex = -1;

                        if (string.IsNullOrEmpty(destinationVariable))
                        {
                            DataValue resultType = GetDataType(compiler);
                            destinationIndex = compiler.RequestTempVariable(out destinationVariable, resultType.Type, resultType.Size, 0, resultType);
                        }

                        destinationIndex = compiler.RequestExistingVariable(destinationVariable, out info);

                        // A wrong count is reported, but compilation goes on with whatever
                        // operands exist; a missing operand leaves its location at -1.
                        if (Operands.Length != 2)
                        {
                            compiler.ReportEvent(CompilationEvent.WrongNumberOfOperands(this, 2, Operands.Length));
                        }

                        DataSpaceIndexEntry operand1Info = new DataSpaceIndexEntry(string.Empty, DataType.Void, -1, 0, 0, new VoidValue());
                        long operandIndex1 = -1;

                        if (Operands.Length >= 1)
                        {                      
                            operandIndex1 = Operands[0].CompileExpression(compiler, string.Empty, out operand1Info);

                            // The first operand must be a control or a by-reference parameter and
                            // must be a scalar. Violations are reported, but the instruction is
                            // still emitted.
                            if ((operand1Info.flags & (DataSpaceIndexEntry.IS_CONTROL | DataSpaceIndexEntry.IS_REF_PARAM)) == 0)
                            {
                                compiler.ReportEvent(CompilationEvent.NonLValuePassedByReference(this, 0));
                            }

                            if ((operand1Info.flags & DataSpaceIndexEntry.IS_ARRAY) != 0)
                            {
                                compiler.ReportEvent(CompilationEvent.ArrayPassedAsScalar(Operands[0]));
                            }
                        }

                        DataSpaceIndexEntry operand2Info = new DataSpaceIndexEntry(string.Empty, DataType.Void, -1, 0, 0, new VoidValue());
                        long operandIndex2 = -1;

                        if (Operands.Length >= 2)
                        {
                            operandIndex2 = Operands[1].CompileExpression(compiler, string.Empty, out operand2Info);

                            // The second operand must also be a scalar.
                            if ((operand2Info.flags & DataSpaceIndexEntry.IS_ARRAY) != 0)
                            {
                                compiler.ReportEvent(CompilationEvent.ArrayPassedAsScalar(Operands[1]));
                            }

                            // Operands of different types use the conversion variable AllocateData
                            // created under the matching name built from the second operand's text
                            // and the first operand's type. The second operand is converted into
                            // it, and that variable is passed instead. If the lookup throws, the
                            // catch leaves the second operand unconverted.
                            if (operand1Info.type != operand2Info.type)
                            {
                                try
                                {
                                    string argument2AsOperand1Type = string.Format(System.Globalization.CultureInfo.InvariantCulture, "${0}_As{1}$", Operands[1].ToString(), operand1Info.type.ToString());
                                    long index = compiler.RequestExistingVariable(argument2AsOperand1Type);
                                    compiler.AddInstruction(new Instruction(string.Empty, OpCode.convert, (int)index, (int)operandIndex2));
                                    operandIndex2 = index;
                                }
                                catch
                                {
                                }
                            }
                        }

                        // Operands in order: the first operand's location, the possibly converted
                        // second operand's location, and the result location. The compiler is then
                        // marked as containing faulting code.
                        compiler.AddInstruction(new Instruction(string.Empty, OpCode.fault, (int)operandIndex1, (int)operandIndex2, (int)destinationIndex));
                        compiler.SetContainsFaulting(true);

                        break;
                    }
                
                case Operator.clearfault:
                    {
                        // clearfault takes exactly one operand. On any other count nothing is
                        // emitted, but the compiler is still marked as faulting.
                        if (Operands.Length != 1)
                        {
                            compiler.ReportEvent(CompilationEvent.WrongNumberOfOperands(this, 1, Operands.Length));
                        }
                        else 
                        {
                            DataSpaceIndexEntry operandInfo;

                            long index = Operands[0].CompileExpression(compiler, string.Empty, out operandInfo);

                            // The operand must be a control or a by-reference parameter, the same
                            // rule fault applies to its first operand.
                            if ((operandInfo.flags & (DataSpaceIndexEntry.IS_CONTROL | DataSpaceIndexEntry.IS_REF_PARAM)) == 0)
                            {
                                compiler.ReportEvent(CompilationEvent.NonLValuePassedByReference(this, 0));
                            }

                            compiler.AddInstruction(new Instruction(string.Empty, OpCode.clearfault, (int)index));
                        }

                        // clearfault yields no value.
                        info = new DataSpaceIndexEntry(string.Empty, DataType.Void, -1, 0, 0, new VoidValue());
                        destinationIndex = -1;
                        compiler.SetContainsFaulting(true);

                        break;
                    }
                
                case Operator.PostIncrement:
                case Operator.PostDecrement:
                case Operator.PreIncrement:
                case Operator.PreDecrement:
                    {
                        OpCode oc = GetOpcode(compiler);
                        string[] names;
                        DataValue[][] types;
                        GetOperatorSignatures(this.Operation, out names, out types);
                        List<DataValue[]> signatures = new List<DataValue[]>(types);
                        int expectedOperands = 1;
                        // Increment and decrement act on exactly one operand.
                        if (expectedOperands != Operands.Length)
                        {
                            compiler.ReportEvent(CompilationEvent.WrongNumberOfOperands(this, expectedOperands, Operands.Length));
                            destinationIndex = -1;
                            info = new DataSpaceIndexEntry(string.Empty, DataType.Void, -1, 0, 0, new VoidValue());
                        }
                        else
                        {
                            // The operand's own location is both the target and the result, so a
                            // postfix form returns the variable whose update is still pending.
                            destinationIndex = Operands[0].CompileExpression(compiler, string.Empty, out info);
                            // Boolean, array and Void operands are reported, naming I32 as the
                            // kind of type expected.
                            if (info.type == DataType.Boolean || info.type == DataType.Cluster || info.type == DataType.Void)
                            {
                                compiler.ReportEvent(CompilationEvent.IncompatibleOperandType(this, 0, DataType.I32, info.type));
                            }

                            // Picks inc_i32, inc_dbl, dec_i32 or dec_dbl for I32 and DBL operands;
                            // other numeric types keep the generic opcode.
                            TryGetOptimizedOpCode(ref oc, info.type, DataType.Void, DataType.Void);

                            Instruction i = new Instruction(string.Empty, oc, (int)destinationIndex);

                            // Prefix forms update at once, before any instruction the parent
                            // emits. Postfix forms are deferred: for "y = x++", the Assign node
                            // emits assign y from x and then flushes the deferred inc, so y
                            // receives the old x.
                            if (Operation == Operator.PreDecrement || Operation == Operator.PreIncrement)
                            {
                                compiler.AddInstruction(i);
                            }
                            else
                            {
                                AddPostEvalInstruction(i);
                            }
                        }
                        break;
                    }

                default:
                    {
                        OpCode oc = GetOpcode(compiler);
                        string[] names;
                        DataValue[][] types;
                        GetOperatorSignatures(this.Operation, out names, out types);
                        List<DataValue[]> signatures = new List<DataValue[]>(types);

                        // The expected operand count comes from the signature's parameter names. A
                        // mismatch is reported, and the loop below is limited to the operands
                        // actually present.
                        int expectedOperands = names.Length;
                        if (expectedOperands != Operands.Length)
                        {
                            compiler.ReportEvent(CompilationEvent.WrongNumberOfOperands(this, expectedOperands, Operands.Length));
                        }

                        if (expectedOperands > Operands.Length) { expectedOperands = Operands.Length; }

                        DataSpaceIndexEntry destinationInfo = null;

                        destinationIndex = -1;
                        // Without a destination, a temporary is made only for a non-Void result. A
                        // Void operator with no destination gets location -1 and a Void entry.
                        if (string.IsNullOrEmpty(destinationVariable))
                        {
                            DataValue resultType = GetDataType(compiler);
                            if (resultType.Type != DataType.Void)
                            {
                                destinationIndex = compiler.RequestTempVariable(out destinationVariable, resultType.Type, resultType.Size, 0, resultType);
                            }
                        }

                        if (!string.IsNullOrEmpty(destinationVariable))
                        {
                            destinationIndex = compiler.RequestExistingVariable(destinationVariable, out destinationInfo);
                        }
                        else
                        {
                            destinationInfo = new DataSpaceIndexEntry(string.Empty, DataType.Void, -1, 0, 0, new VoidValue());
                        }

                        List<long> operandIndices = new List<long>();
                        List<DataSpaceIndexEntry> operandInfos = new List<DataSpaceIndexEntry>();

                        for (int i = 0; i < expectedOperands; ++i)
                        {
                            Expression op = Operands[i];

                            DataSpaceIndexEntry operandInfo = null;
                            
                            // Each operand is compiled in order, into its own temporary if it
                            // computes a value, and its location and entry are kept for building
                            // the instruction.
                            operandIndices.Add(op.CompileExpression(compiler, string.Empty, out operandInfo));

                            operandInfos.Add(operandInfo);

                            DataValue operandType = op.GetDataType(compiler);

                            // Candidate signatures are narrowed by position: any row whose i-th
                            // type differs from this operand's type is dropped, and for arrays the
                            // element types must also match. Example: Add with I32 then DBL keeps
                            // five rows after the first operand, and only I32, DBL, DBL after the
                            // second.
                            List<DataValue[]> signaturesToRemove = new List<DataValue[]>();
                            
                            foreach (DataValue[] sig in signatures)
                            {
                                if (sig[i].Type != operandType.Type ||
                                    (operandType.Type == DataType.Cluster &&
                                    ((DataValueArray)operandType).ChildType != ((DataValueArray)sig[i]).ChildType))
                                {
                                    signaturesToRemove.Add(sig);
                                }
                            }

                            foreach (DataValue[] signature in signaturesToRemove)
                            {
                                signatures.Remove(signature);
                            }

                            // A Void operand, such as an unknown name, is reported on that operand
                            // itself.
                            if (operandInfo.type == DataType.Void)
                            {
                                compiler.ReportEvent(CompilationEvent.VoidUsedAsValue(op));
                            }
                        }

                        // If no row survives, one event lists every operand type. The instruction
                        // is still emitted.
                        if (signatures.Count == 0)
                        {
                            List<DataType> operandTypes = new List<DataType>();

                            foreach (DataSpaceIndexEntry indexEntry in operandInfos)
                            {
                                operandTypes.Add(indexEntry.type);
                            }

                            compiler.ReportEvent(CompilationEvent.NoMatchingSignature(this, operandTypes.ToArray()));
                        }

                        // The destination goes in the first slot. Only the first two operand
                        // locations fit in the instruction, as operand2 and operand3.
                        Instruction ins = new Instruction(string.Empty, oc, (int)destinationIndex);

                        if (expectedOperands > 0)
                        {
                            ins.operand2 = (uint)operandIndices[0];
                        }

                        if (expectedOperands > 1)
                        {
                            ins.operand3 = (uint)operandIndices[1];
                        }

                        // Narrowing uses the actual types of the destination and operands.
                        // Example: Add storing into an I32 destination from two I32 operands
                        // becomes add_i32, while an I32 plus a DBL stays add.
                        if (TryGetOptimizedOpCode(ref oc,
                            destinationInfo.type,
                            expectedOperands > 0 ? operandInfos[0].type : DataType.Void,
                            expectedOperands > 1 ? operandInfos[1].type : DataType.Void))
                        {
                            ins.operation = oc;
                        }

                        compiler.AddInstruction(ins);

                        // The result entry is the destination's, or a Void entry when no
                        // destination was made.
                        info = destinationInfo;

                        break;
                    }
            }

            // Deferred postfix updates from this node's operands run after this node's own
            // instruction. The list is then dropped, so no later call can add to it.
            foreach (Instruction i in postEvalOperations)
            {
                compiler.AddInstruction(i);
            }
            postEvalOperations.Clear();
            postEvalOperations = null;

            return destinationIndex;
        }
        
        internal void AddPostEvalInstruction(Instruction i)
        {
            // Post fix operations should be deferred until after the end of the current expression is evaluated.
            // This translates to after the end of all the siblings.  However functions who
            // take references as arguments are not siblings to the references.  For example
            // foo(i++,i++) should evaluate to the same value as foo(i,i) (given the c++
            // syntax foo(int,int&)) since i should not be incremented before the second argument
            // is processed.
            // In order for this to work it has to be limited to one level up otherwise
            // intermediary expressions will try to use it and fail.
            Expression parentExpression = Parent as Expression;
            // The parent's list exists only while the parent's CompileExpression runs, which is
            // the case when the parent compiles this operand. A node whose parent is not an
            // Expression defers into its own list, which is flushed at the end of its own
            // compilation.
            if (parentExpression != null)
            {
                parentExpression.postEvalOperations.Add(i);
            }
            else
            {
                postEvalOperations.Add(i);
            }
        }

        /// <summary>
        /// Gets the opcode for the current expression type
        /// </summary>
        /// <param name="compiler">The compiler for which to compile the opcode.</param>
        /// <returns>The opcode that applies to this expression.</returns>
        internal OpCode GetOpcode(Compiler compiler)
        {
            // Maps this node's operator to the instruction that implements it. Operators that emit
            // no arithmetic of their own, such as literals, identifiers, conditionals and None,
            // map to noop.
            switch (operation)
            {
                case Operator.Literal:
                case Operator.Identifier:
                    return OpCode.noop;
                
                case Operator.Add:
                case Operator.AddAssign:
                    return OpCode.add;
                
                case Operator.BitwiseAnd:
                case Operator.ANDAssign:
                    return OpCode.bitand;
                
                case Operator.ArrayIndex:
                    return OpCode.arrayidx;
                
                case Operator.Assign:
                    {
                        DataValue target = Operands[0].GetDataType(compiler);
                        DataValue assignFrom = Operands[1].GetDataType(compiler);

                        // The kind of right side decides. A simple value needs an explicit copy:
                        // assign for equal types and convert otherwise, e.g. convert for a DBL
                        // target and an I32 identifier. Any computed right side returns noop,
                        // which CompileExpression treats as writing straight into the target.
                        switch (Operands[1].Operation)
                        {
                            case Operator.Identifier:
                            case Operator.Literal:
                            case Operator.ArrayIndex:
                            case Operator.Assign:
                            case Operator.PostDecrement:
                            case Operator.PostIncrement:
                            case Operator.PreDecrement:
                            case Operator.PreIncrement:
                                if (target.Type == assignFrom.Type)
                                {
                                    return OpCode.assign;
                                }
                                else
                                {
                                    return OpCode.convert;
                                }
                            
                            default:
                                return OpCode.noop;
                        }
                    }
                
                case Operator.BitwiseNot:
                    return OpCode.bitnot;
                
                case Operator.BitwiseOr:
                case Operator.ORAssign:
                    return OpCode.bitor;
                
                case Operator.BitwiseXOr:
                case Operator.XORAssign:
                    return OpCode.bitxor;
                
                case Operator.Conditional:
                    return OpCode.noop;
                
                case Operator.Divide:
                case Operator.DivideAssign:
                    return OpCode.div;
                
                case Operator.Equality:
                    return OpCode.eq;
                
                case Operator.Exponent:
                case Operator.PowerAssign:
                case Operator.pow:
                    return OpCode.pow;
                
                case Operator.Greater:
                    return OpCode.gt;
                
                case Operator.GreaterOrEqual:
                    return OpCode.gte;
                
                case Operator.Inequality:
                    return OpCode.neq;
                
                case Operator.LeftShift:
                case Operator.LeftShiftAssign:
                    return OpCode.leftshift;

                case Operator.Less:
                    return OpCode.lt;
                
                case Operator.LessOrEqual:
                    return OpCode.lte;
                
                case Operator.LogicalAnd:
                    return OpCode.logicand;
                
                case Operator.LogicalNot:
                    return OpCode.logicnot;
                
                case Operator.LogicalOr:
                    return OpCode.logicor;

                // mod and Modulo differ: mod maps to the mod opcode, and Modulo to rem.
                case Operator.mod:
                    return OpCode.mod;

                case Operator.Modulo:
                case Operator.ModuloAssign:
                    return OpCode.rem;
                
                case Operator.Multiply:
                case Operator.MultiplyAssign:
                    return OpCode.mul;
                
                case Operator.Negate:
                    return OpCode.negate;
                
                case Operator.None:
                    return OpCode.noop;
                
                case Operator.PostDecrement:
                case Operator.PreDecrement:
                    return OpCode.dec;
                
                case Operator.PostIncrement:
                case Operator.PreIncrement:
                    return OpCode.inc;
                
                case Operator.RightShift:
                case Operator.RightShiftAssign:
                    return OpCode.rightshift;
                
                case Operator.SubsequenceCall:
                    return OpCode.call;
                
                case Operator.Subtract:
                case Operator.SubtractAssign:
                    return OpCode.sub;
                
                case Operator.getlasterror:
                    return OpCode.geterror;
                
                case Operator.clearlasterror:
                    return OpCode.clearerror;
                
                default:
                    // Any remaining operator maps to the OpCode member with the same name.
                    // Enum.Parse throws ArgumentException if no such member exists.
                    return (OpCode)Enum.Parse(typeof(OpCode), this.Operation.ToString());
            }
        }

        /// <summary>
        /// Changes the identifier for this node.
        /// </summary>
        /// <param name="newIdentifier">The new identifier for this node.</param>
        internal void SetIdentifier(string newIdentifier)
        {
            // The identifier is checked before anything changes, so an invalid name throws
            // ArgumentException and leaves the node as it was. An equal name raises no event.
            if (!Utilities.IsValidIdentifier(newIdentifier))
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "'{0}' is not a valid identifier.  Identifier can only contain characters 'a'-'z', 'A'-'Z', '0'-'9' and '_'", newIdentifier), "newIdentifier");
            }
            
            if (identifier != newIdentifier)
            {
                identifier = newIdentifier;
                OnPropertyChanged(this, new PropertyChangedEventArgs("Identifier"));
            }         
        }

        /// <summary>
        /// Swaps a generic opcode for a typed variant and returns true, or returns false and leaves
        /// op unchanged. inc and dec depend only on the destination type; add, sub, mul and div
        /// need the destination and both inputs to share one type, I32 or DBL. Example: div with
        /// DBL, DBL, DBL becomes div_dbl, but DBL, I32, I32 stays div.
        /// </summary>
        internal bool TryGetOptimizedOpCode(ref OpCode op, DataType destination, DataType argument1, DataType argument2)
        {
            switch (op)
            {
                case OpCode.inc:
                    {
                        switch (destination)
                        {
                            case DataType.DBL:
                                op = OpCode.inc_dbl;
                                return true;
                            
                            case DataType.I32:
                                op = OpCode.inc_i32;
                                return true;
                            
                            default:
                                return false;
                        }
                    }
                
                case OpCode.dec:
                    {
                        switch (destination)
                        {
                            case DataType.DBL:
                                op = OpCode.dec_dbl;
                                return true;
                            
                            case DataType.I32:
                                op = OpCode.dec_i32;
                                return true;
                            
                            default:
                                return false;
                        }
                    }
                
                case OpCode.add:
                    {
                        // Any difference among the three types, such as an I64 destination fed by
                        // I32 inputs, keeps the generic opcode.
                        if (destination == argument1 && argument1 == argument2)
                        {
                            switch (destination)
                            {
                                case DataType.I32:
                                    op = OpCode.add_i32;
                                    return true;
                                
                                case DataType.DBL:
                                    op = OpCode.add_dbl;
                                    return true;
                                
                                default:
                                    return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                
                case OpCode.sub:
                    {
                        if (destination == argument1 && argument1 == argument2)
                        {
                            switch (destination)
                            {
                                case DataType.I32:
                                    op = OpCode.sub_i32;
                                    return true;
                                
                                case DataType.DBL:
                                    op = OpCode.sub_dbl;
                                    return true;
                                
                                default:
                                    return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                
                case OpCode.mul:
                    {
                        if (destination == argument1 && argument1 == argument2)
                        {
                            switch (destination)
                            {
                                case DataType.I32:
                                    op = OpCode.mul_i32;
                                    return true;
                                
                                case DataType.DBL:
                                    op = OpCode.mul_dbl;
                                    return true;
                                
                                default:
                                    return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                
                case OpCode.div:
                    {
                        if (destination == argument1 && argument1 == argument2)
                        {
                            switch (destination)
                            {
                                case DataType.I32:
                                    op = OpCode.div_i32;
                                    return true;
                                
                                case DataType.DBL:
                                    op = OpCode.div_dbl;
                                    return true;
                                
                                default:
                                    return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the DataValue type of this expression.  Walks the tree recursively to determine the type of the operands.
        /// </summary>
        /// <param name="compiler">The compiler to use to lookup and existing identifier types.</param>
        /// <returns>DataValue representing the defalt type of this expression.</returns>
        internal DataValue GetDataType(Compiler compiler)
        {
            // Infers a type by walking the tree without emitting code. Lookups that throw, such as
            // for a missing operand or an unknown name, give a VoidValue instead of an exception.
            switch (Operation)
            {
                case Operator.Literal:
                    // Array literals give an array value of the literal's element type; other
                    // literals give a value of the literal's type.
                    if (LiteralValue.Type != DataType.Cluster)
                    {
                        return DataValue.GetDataValueOfType(LiteralValue.Type);
                    }
                    else
                    {
                        return DataValueArray.GetDataValueArrayOfType(((DataValueArray)LiteralValue).ChildType);
                    }

                case Operator.Identifier:
                    try
                    {
                        DataSpaceIndexEntry info;
                        compiler.RequestExistingVariable(Identifier, out info);
                        // For an array entry, the entry's type is the element type, so the result
                        // is an array of that type.
                        if ((info.flags & DataSpaceIndexEntry.IS_ARRAY) == 0)
                        {
                            return DataValue.GetDataValueOfType(info.type);
                        }
                        else
                        {
                            return DataValueArray.GetDataValueArrayOfType(info.type);
                        }
                    }
                    catch
                    {
                        return new VoidValue();
                    }

                case Operator.None:
                    return new VoidValue();

                case Operator.deltatus:
                case Operator.iteration:
                case Operator.seqtimeus:
                case Operator.tickcountms:
                case Operator.tickcountus:
                    return new I64Value();

                case Operator.abstime:
                case Operator.deltat:
                case Operator.rand:
                case Operator.seqtime:
                    return new DoubleValue();

                case Operator.getlasterror:
                    return new I32Value();

                case Operator.PostIncrement:
                case Operator.PostDecrement:
                case Operator.PreIncrement:
                case Operator.PreDecrement:
                case Operator.Negate:
                case Operator.BitwiseNot:
                case Operator.abs:
                    try
                    {
                        // Increment, decrement, negation, bitwise not and abs keep their operand's
                        // type.
                        return Operands[0].GetDataType(compiler);
                    }
                    catch
                    {
                        return new VoidValue();
                    }

                case Operator.clearfault:
                    return new VoidValue();

                case Operator.LogicalNot:
                case Operator.isnan:
                    return new BooleanValue();
                case Operator.arraysize:
                    return new I64Value();
                case Operator.acos:
                case Operator.acosh:
                case Operator.acot:
                case Operator.acoth:
                case Operator.acsc:
                case Operator.acsch:
                case Operator.asec:
                case Operator.asech:
                case Operator.asin:
                case Operator.asinh:
                case Operator.atan:
                case Operator.atanh:
                case Operator.ceil:
                case Operator.cos:
                case Operator.cosh:
                case Operator.cot:
                case Operator.coth:
                case Operator.csc:
                case Operator.csch:
                case Operator.exp:
                case Operator.expm1:
                case Operator.fix:
                case Operator.floor:
                case Operator.ln:
                case Operator.ln1p:
                case Operator.log10:
                case Operator.log2:
                case Operator.pow10:
                case Operator.pow2:
                case Operator.recip:                
                case Operator.round:
                case Operator.sec:
                case Operator.sech:
                case Operator.sign:
                case Operator.sin:
                case Operator.sinh:
                case Operator.sqrt:
                case Operator.tan:
                case Operator.tanh:
                    return new DoubleValue();

                case Operator.ArrayIndex:
                    try
                    {
                        // Indexing yields the element type of the array operand; a non-array
                        // operand makes the cast throw and gives Void.
                        return DataValue.GetDataValueOfType(((DataValueArray)Operands[0].GetDataType(compiler)).ChildType);
                    }
                    catch
                    {
                        return new VoidValue();
                    }

                case Operator.Assign:
                case Operator.PowerAssign:
                case Operator.MultiplyAssign:
                case Operator.DivideAssign:
                case Operator.ModuloAssign:
                case Operator.AddAssign:
                case Operator.SubtractAssign:
                case Operator.LeftShiftAssign:
                case Operator.RightShiftAssign:
                case Operator.ANDAssign:
                case Operator.ORAssign:
                case Operator.XORAssign:
                    try
                    {
                        // Assignments take the target's type.
                        return Operands[0].GetDataType(compiler);
                    }
                    catch
                    {
                        return new VoidValue();
                    }

                case Operator.Multiply:
                case Operator.Modulo:
                case Operator.Add:
                case Operator.Subtract:
                case Operator.LeftShift:
                case Operator.RightShift:
                case Operator.BitwiseAnd:
                case Operator.BitwiseXOr:
                case Operator.BitwiseOr:
                case Operator.max:
                case Operator.min:
                case Operator.mod:
                case Operator.quotient:
                case Operator.rem:
                    try
                    {
                        DataValue o1 = Operands[0].GetDataType(compiler);
                        DataValue o2 = Operands[1].GetDataType(compiler);
                        // The operand whose DataType has the larger numeric value wins, and on a
                        // tie the second operand's value is returned. This picks the type of the
                        // temporary that CompileExpression creates for the result.
                        if (o1.Type > o2.Type)
                        {
                            return o1;
                        }
                        else
                        {
                            return o2;
                        }
                    }
                    catch
                    {
                        return new VoidValue();
                    }

                case Operator.GreaterOrEqual:
                case Operator.LessOrEqual:
                case Operator.Greater:
                case Operator.Less:
                case Operator.Inequality:
                case Operator.Equality:
                case Operator.LogicalAnd:
                case Operator.LogicalOr:
                // fault is typed Boolean here, which matches the result column of its signatures.
                case Operator.fault:
                    return new BooleanValue();

                case Operator.Exponent:
                case Operator.Divide:
                case Operator.atan2:
                case Operator.hypot:
                case Operator.log:
                case Operator.pow:
                case Operator.ythroot:
                    return new DoubleValue();

                case Operator.Conditional:
                    try
                    {
                        // Only the two branches decide the type; the test operand is not
                        // consulted.
                        DataValue o1 = Operands[1].GetDataType(compiler);
                        DataValue o2 = Operands[2].GetDataType(compiler);
                        if (o1.Type > o2.Type)
                        {
                            return o1;
                        }
                        else
                        {
                            return o2;
                        }
                    }
                    catch
                    {
                        return new VoidValue();
                    }

                case Operator.SubsequenceCall:
                    RealTimeSequenceInfo subSeqInfo;
                    // An unknown sequence gives Void; otherwise the result is the callee's
                    // declared return default value.
                    compiler.FindSequenceByName(Identifier, out subSeqInfo);
                    if (subSeqInfo != null)
                    {
                        return subSeqInfo.Sequence.Variables.ReturnType.DefaultValue;
                    }
                    else
                    {
                        return new VoidValue();
                    }

                default:
                    return new VoidValue();
            }
        }

        /// <summary>
        /// Gets the signature of the operator that is passed in.
        /// </summary>
        /// <param name="operatorToEvaluate">The operator to get the signature of.</param>
        /// <param name="parameterNames">An array of parameter names.</param>
        /// <param name="parameterTypes">An enumeration of parameter type signatures.</param>
        internal static void GetOperatorSignatures(string operatorToEvaluate, out string[] parameterNames, out DataValue[][] parameterTypes)
        {
            // true, false and pi are handled as names with no parameters and a single row holding
            // only the result type. Every other name must parse as an Operator through EnumUtils.
            switch (operatorToEvaluate)
            {
                case "true":
                case "false":
                    parameterNames = new string[] { };
                    parameterTypes = new DataValue[][] { new DataValue[] { new BooleanValue() } };
                    return;
                
                case "pi":
                    parameterNames = new string[] { };
                    parameterTypes = new DataValue[][] { new DataValue[] { new DoubleValue() } };
                    return;
                
                default:
                    GetOperatorSignatures((Operator)EnumUtils.EnumValueOf(operatorToEvaluate, typeof(Operator)), out parameterNames, out parameterTypes);
                    break;
            }
        }

        /// <summary>
        /// Gets the signature of the passed in operator.
        /// </summary>
        /// <param name="operatorToEvaluate">The operator to get the signature of.</param>
        /// <param name="parameterNames">An array of parameter names.</param>
        /// <param name="parameterTypes">An enumeration of parameter type signatures.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="The method is large but not too complex.")]
        internal static void GetOperatorSignatures(Operator operatorToEvaluate, out string[] parameterNames, out DataValue[][] parameterTypes)
        {
            // Each row lists the parameter types in parameterNames order, followed by the result
            // type, so rows have one more entry than there are names. CompileExpression's default
            // case filters rows by operand position and ignores the final entry. Operators not
            // listed get no names and no rows.
            switch (operatorToEvaluate)
            {
                case Operator.Literal:
                case Operator.Identifier:
                    // Literal and Identifier have no rows; CompileExpression handles them before
                    // the signature check.
                    parameterNames = new string[] { };
                    parameterTypes = new DataValue[][]{};
                    break;
                
                case Operator.ArrayIndex:
                    // Any array type with any of the four integer index types; the result is the
                    // element type.
                    parameterNames = new string[] { "array", "index" };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] { new BooleanValueArray(), new I32Value(), new BooleanValue() }, 
                        new DataValue[] { new BooleanValueArray(), new U32Value(), new BooleanValue() }, 
                        new DataValue[] { new BooleanValueArray(), new I64Value(), new BooleanValue() }, 
                        new DataValue[] { new BooleanValueArray(), new U64Value(), new BooleanValue() }, 
                        new DataValue[] { new I32ValueArray(), new I32Value(), new I32Value() }, 
                        new DataValue[] { new I32ValueArray(), new U32Value(), new I32Value() }, 
                        new DataValue[] { new I32ValueArray(), new I64Value(), new I32Value() }, 
                        new DataValue[] { new I32ValueArray(), new U64Value(), new I32Value() }, 
                        new DataValue[] { new U32ValueArray(), new I32Value(), new U32Value() }, 
                        new DataValue[] { new U32ValueArray(), new U32Value(), new U32Value() }, 
                        new DataValue[] { new U32ValueArray(), new I64Value(), new U32Value() }, 
                        new DataValue[] { new U32ValueArray(), new U64Value(), new U32Value() }, 
                        new DataValue[] { new I64ValueArray(), new I32Value(), new I64Value() }, 
                        new DataValue[] { new I64ValueArray(), new U32Value(), new I64Value() }, 
                        new DataValue[] { new I64ValueArray(), new I64Value(), new I64Value() }, 
                        new DataValue[] { new I64ValueArray(), new U64Value(), new I64Value() }, 
                        new DataValue[] { new U64ValueArray(), new I32Value(), new U64Value() }, 
                        new DataValue[] { new U64ValueArray(), new U32Value(), new U64Value() }, 
                        new DataValue[] { new U64ValueArray(), new I64Value(), new U64Value() }, 
                        new DataValue[] { new U64ValueArray(), new U64Value(), new U64Value() }, 
                        new DataValue[] { new DoubleValueArray(), new I32Value(), new DoubleValue() }, 
                        new DataValue[] { new DoubleValueArray(), new U32Value(), new DoubleValue() }, 
                        new DataValue[] { new DoubleValueArray(), new I64Value(), new DoubleValue() }, 
                        new DataValue[] { new DoubleValueArray(), new U64Value(), new DoubleValue() }};
                    break;
                
                case Operator.Assign:
                case Operator.PowerAssign:
                case Operator.MultiplyAssign:
                case Operator.DivideAssign:
                case Operator.ModuloAssign:
                case Operator.AddAssign:
                case Operator.SubtractAssign:
                case Operator.LeftShiftAssign:
                case Operator.RightShiftAssign:
                case Operator.ANDAssign:
                case Operator.ORAssign:
                case Operator.XORAssign:
                    // Every scalar source into every scalar target, Boolean included; the result
                    // is always the target's type.
                    parameterNames = new string[] { "x", "y" };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] { new BooleanValue(), new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new I32Value(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new U32Value(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new I64Value(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new U64Value(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new DoubleValue(), new BooleanValue() },
                        new DataValue[] { new I32Value(), new BooleanValue(), new I32Value() },
                        new DataValue[] { new I32Value(), new I32Value(), new I32Value() },
                        new DataValue[] { new I32Value(), new U32Value(), new I32Value() },
                        new DataValue[] { new I32Value(), new I64Value(), new I32Value() },
                        new DataValue[] { new I32Value(), new U64Value(), new I32Value() },
                        new DataValue[] { new I32Value(), new DoubleValue(), new I32Value() },
                        new DataValue[] { new U32Value(), new BooleanValue(), new U32Value() },
                        new DataValue[] { new U32Value(), new I32Value(), new U32Value() },
                        new DataValue[] { new U32Value(), new U32Value(), new U32Value() },
                        new DataValue[] { new U32Value(), new I64Value(), new U32Value() },
                        new DataValue[] { new U32Value(), new U64Value(), new U32Value() },
                        new DataValue[] { new U32Value(), new DoubleValue(), new U32Value() },
                        new DataValue[] { new I64Value(), new BooleanValue(), new I64Value() },
                        new DataValue[] { new I64Value(), new I32Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new U32Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new I64Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new U64Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new DoubleValue(), new I64Value() },
                        new DataValue[] { new U64Value(), new BooleanValue(), new U64Value() },
                        new DataValue[] { new U64Value(), new I32Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new U32Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new I64Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new U64Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new DoubleValue(), new U64Value() },
                        new DataValue[] { new DoubleValue(), new BooleanValue(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new DoubleValue(), new DoubleValue() } };
                    break;
                
                case Operator.Conditional:
                    // The test must be Boolean, and both branches share the result type.
                    parameterNames = new string[] { "condition", "iftrue", "iffalse" };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] { new BooleanValue(), new BooleanValue(), new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new I32Value(), new I32Value(), new I32Value() },
                        new DataValue[] { new BooleanValue(), new U32Value(), new U32Value(), new U32Value() },
                        new DataValue[] { new BooleanValue(), new I64Value(), new I64Value(), new I64Value() },
                        new DataValue[] { new BooleanValue(), new U64Value(), new U64Value(), new U64Value() },
                        new DataValue[] { new BooleanValue(), new DoubleValue(), new DoubleValue(), new DoubleValue() } };
                    break;
                
                case Operator.fault:
                    // Both operands share one scalar type, and the result is Boolean.
                    parameterNames = new string[] { "toFault", "faultValue" };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] { new BooleanValue(), new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new I32Value(), new I32Value(), new BooleanValue() },
                        new DataValue[] { new U32Value(), new U32Value(), new BooleanValue() },
                        new DataValue[] { new I64Value(), new I64Value(), new BooleanValue() },
                        new DataValue[] { new U64Value(), new U64Value(), new BooleanValue() },
                        new DataValue[] { new DoubleValue(), new DoubleValue(), new BooleanValue() } };
                    break;
                case Operator.clearfault:
                    // One scalar operand and a Void result.
                    parameterNames = new string[] { "faulted" };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] { new BooleanValue(), new VoidValue() },
                        new DataValue[] { new I32Value(), new VoidValue() },
                        new DataValue[] { new U32Value(), new VoidValue() },
                        new DataValue[] { new I64Value(), new VoidValue() },
                        new DataValue[] { new U64Value(), new VoidValue() },
                        new DataValue[] { new DoubleValue(), new VoidValue() } };
                    break;
                
                case Operator.LogicalNot:
                case Operator.isnan:
                    // Any scalar operand gives Boolean.
                    parameterNames = new string[] { "x" };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] { new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new I32Value(), new BooleanValue() },
                        new DataValue[] { new U32Value(), new BooleanValue() },
                        new DataValue[] { new I64Value(), new BooleanValue() },
                        new DataValue[] { new U64Value(), new BooleanValue() },
                        new DataValue[] { new DoubleValue(), new BooleanValue() } };
                    break;

                case Operator.rand:
                    // Any scalar bound gives a Double.
                    parameterNames = new string[] { "max" };
                    parameterTypes = new DataValue[][] {
                        new DataValue[] {new BooleanValue(), new DoubleValue()},
                        new DataValue[] {new I32Value(), new DoubleValue()},
                        new DataValue[] {new U32Value(), new DoubleValue()},
                        new DataValue[] {new I64Value(), new DoubleValue()},
                        new DataValue[] {new U64Value(), new DoubleValue()},
                        new DataValue[] {new DoubleValue(), new DoubleValue()}};
                    break;
                
                case Operator.PostIncrement:
                case Operator.PostDecrement:
                case Operator.PreIncrement:
                case Operator.PreDecrement:
                case Operator.sign:
                    // Numeric operands only, with no Boolean row; the result type equals the
                    // operand type.
                    parameterNames = new string[] { "x" };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] { new I32Value(), new I32Value() },
                        new DataValue[] { new U32Value(), new U32Value() },
                        new DataValue[] { new I64Value(), new I64Value() },
                        new DataValue[] { new U64Value(), new U64Value() },
                        new DataValue[] { new DoubleValue(), new DoubleValue() } };
                    break;
                
                case Operator.Negate:
                    // There is no Boolean or U64 row, and a U32 operand gives an I64 result.
                    parameterNames = new string[] { "x" };
                    parameterTypes = new DataValue[][] {
                        new DataValue[] { new I32Value(), new I32Value() },
                        new DataValue[] { new U32Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new I64Value() },
                        new DataValue[] { new DoubleValue(), new DoubleValue() } };
                    break;
                
                case Operator.BitwiseNot:
                case Operator.abs:
                    // Any scalar operand; the result type equals the operand type.
                    parameterNames = new string[] { "x" };
                    parameterTypes = new DataValue[][] {
                        new DataValue[] { new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new I32Value(), new I32Value() },
                        new DataValue[] { new U32Value(), new U32Value() },
                        new DataValue[] { new I64Value(), new I64Value() },
                        new DataValue[] { new U64Value(), new U64Value() },
                        new DataValue[] { new DoubleValue(), new DoubleValue() } };
                    break;
                
                case Operator.GreaterOrEqual:
                case Operator.LessOrEqual:
                case Operator.Greater:
                case Operator.Less:
                case Operator.Inequality:
                case Operator.Equality:
                case Operator.LogicalAnd:
                case Operator.LogicalOr:
                    // All 36 pairs of the six scalar types, each giving Boolean.
                    parameterNames = new string[] { "x", "y" };
                    parameterTypes = new DataValue[][] {
                        new DataValue[] { new BooleanValue(), new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new I32Value(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new U32Value(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new I64Value(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new U64Value(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new DoubleValue(), new BooleanValue() },

                        new DataValue[] { new I32Value(), new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new I32Value(), new I32Value(), new BooleanValue() },
                        new DataValue[] { new I32Value(), new U32Value(), new BooleanValue() },
                        new DataValue[] { new I32Value(), new I64Value(), new BooleanValue() },
                        new DataValue[] { new I32Value(), new U64Value(), new BooleanValue() },
                        new DataValue[] { new I32Value(), new DoubleValue(), new BooleanValue() },

                        new DataValue[] { new U32Value(), new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new U32Value(), new I32Value(), new BooleanValue() },
                        new DataValue[] { new U32Value(), new U32Value(), new BooleanValue() },
                        new DataValue[] { new U32Value(), new I64Value(), new BooleanValue() },
                        new DataValue[] { new U32Value(), new U64Value(), new BooleanValue() },
                        new DataValue[] { new U32Value(), new DoubleValue(), new BooleanValue() },

                        new DataValue[] { new I64Value(), new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new I64Value(), new I32Value(), new BooleanValue() },
                        new DataValue[] { new I64Value(), new U32Value(), new BooleanValue() },
                        new DataValue[] { new I64Value(), new I64Value(), new BooleanValue() },
                        new DataValue[] { new I64Value(), new U64Value(), new BooleanValue() },
                        new DataValue[] { new I64Value(), new DoubleValue(), new BooleanValue() },
                        
                        new DataValue[] { new U64Value(), new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new U64Value(), new I32Value(), new BooleanValue() },
                        new DataValue[] { new U64Value(), new U32Value(), new BooleanValue() },
                        new DataValue[] { new U64Value(), new I64Value(), new BooleanValue() },
                        new DataValue[] { new U64Value(), new U64Value(), new BooleanValue() },
                        new DataValue[] { new U64Value(), new DoubleValue(), new BooleanValue() },

                        new DataValue[] { new DoubleValue(), new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new DoubleValue(), new I32Value(), new BooleanValue() },
                        new DataValue[] { new DoubleValue(), new U32Value(), new BooleanValue() },
                        new DataValue[] { new DoubleValue(), new I64Value(), new BooleanValue() },
                        new DataValue[] { new DoubleValue(), new U64Value(), new BooleanValue() },
                        new DataValue[] { new DoubleValue(), new DoubleValue(), new BooleanValue() } };
                    break;
                
                case Operator.Exponent:
                case Operator.atan2:
                case Operator.hypot:
                case Operator.log:
                case Operator.pow:
                case Operator.ythroot:
                    // All 36 scalar pairs, each giving Double.
                    parameterNames = new string[] { "x", "y" };
                    parameterTypes = new DataValue[][] {
                        new DataValue[] { new BooleanValue(), new BooleanValue(), new DoubleValue() },
                        new DataValue[] { new BooleanValue(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new BooleanValue(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new BooleanValue(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new BooleanValue(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new BooleanValue(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new I32Value(), new BooleanValue(), new DoubleValue() },
                        new DataValue[] { new I32Value(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new I32Value(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new I32Value(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new I32Value(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new I32Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new U32Value(), new BooleanValue(), new DoubleValue() },
                        new DataValue[] { new U32Value(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new U32Value(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new U32Value(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new U32Value(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new U32Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new I64Value(), new BooleanValue(), new DoubleValue() },
                        new DataValue[] { new I64Value(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new I64Value(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new I64Value(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new I64Value(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new I64Value(), new DoubleValue(), new DoubleValue() },
                        
                        new DataValue[] { new U64Value(), new BooleanValue(), new DoubleValue() },
                        new DataValue[] { new U64Value(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new U64Value(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new U64Value(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new U64Value(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new U64Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new DoubleValue(), new BooleanValue(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new DoubleValue(), new DoubleValue() } };
                    break;

                case Operator.BitwiseAnd:
                case Operator.BitwiseXOr:
                case Operator.BitwiseOr:
                    // All 36 scalar pairs. The result is whichever type comes later in the order
                    // Boolean, I32, U32, I64, U64, Double; for example, I32 with U32 gives U32,
                    // and I64 with U64 gives U64.
                    parameterNames = new string[] { "x", "y" };
                    parameterTypes = new DataValue[][] {
                        new DataValue[] { new BooleanValue(), new BooleanValue(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new I32Value(), new I32Value() },
                        new DataValue[] { new BooleanValue(), new U32Value(), new U32Value() },
                        new DataValue[] { new BooleanValue(), new I64Value(), new I64Value() },
                        new DataValue[] { new BooleanValue(), new U64Value(), new U64Value() },
                        new DataValue[] { new BooleanValue(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new I32Value(), new BooleanValue(), new I32Value() },
                        new DataValue[] { new I32Value(), new I32Value(), new I32Value() },
                        new DataValue[] { new I32Value(), new U32Value(), new U32Value() },
                        new DataValue[] { new I32Value(), new I64Value(), new I64Value() },
                        new DataValue[] { new I32Value(), new U64Value(), new U64Value() },
                        new DataValue[] { new I32Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new U32Value(), new BooleanValue(), new U32Value() },
                        new DataValue[] { new U32Value(), new I32Value(), new U32Value() },
                        new DataValue[] { new U32Value(), new U32Value(), new U32Value() },
                        new DataValue[] { new U32Value(), new I64Value(), new I64Value() },
                        new DataValue[] { new U32Value(), new U64Value(), new U64Value() },
                        new DataValue[] { new U32Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new I64Value(), new BooleanValue(), new I64Value() },
                        new DataValue[] { new I64Value(), new I32Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new U32Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new I64Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new U64Value(), new U64Value() },
                        new DataValue[] { new I64Value(), new DoubleValue(), new DoubleValue() },
                        
                        new DataValue[] { new U64Value(), new BooleanValue(), new U64Value() },
                        new DataValue[] { new U64Value(), new I32Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new U32Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new I64Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new U64Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new DoubleValue(), new BooleanValue(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new DoubleValue(), new DoubleValue() } };
                    break;

                case Operator.Multiply:
                case Operator.Modulo:
                case Operator.Add:
                case Operator.Subtract:
                case Operator.max:
                case Operator.min:
                case Operator.mod:
                case Operator.quotient:
                case Operator.rem:
                    // The 25 pairs of numeric types, with no Boolean rows. The result follows the
                    // order I32, U32, I64, U64, Double, so I32 with DBL gives DBL.
                    parameterNames = new string[] { "x", "y" };
                    parameterTypes = new DataValue[][] {
                        new DataValue[] { new I32Value(), new I32Value(), new I32Value() },
                        new DataValue[] { new I32Value(), new U32Value(), new U32Value() },
                        new DataValue[] { new I32Value(), new I64Value(), new I64Value() },
                        new DataValue[] { new I32Value(), new U64Value(), new U64Value() },
                        new DataValue[] { new I32Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new U32Value(), new I32Value(), new U32Value() },
                        new DataValue[] { new U32Value(), new U32Value(), new U32Value() },
                        new DataValue[] { new U32Value(), new I64Value(), new I64Value() },
                        new DataValue[] { new U32Value(), new U64Value(), new U64Value() },
                        new DataValue[] { new U32Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new I64Value(), new I32Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new U32Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new I64Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new U64Value(), new U64Value() },
                        new DataValue[] { new I64Value(), new DoubleValue(), new DoubleValue() },
                        
                        new DataValue[] { new U64Value(), new I32Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new U32Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new I64Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new U64Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new DoubleValue(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new DoubleValue(), new DoubleValue() } };
                    break;
                
                case Operator.Divide:
                    // The 25 numeric pairs, each giving Double, even for two integers.
                    parameterNames = new string[] { "x", "y" };
                    parameterTypes = new DataValue[][] {
                        new DataValue[] { new I32Value(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new I32Value(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new I32Value(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new I32Value(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new I32Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new U32Value(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new U32Value(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new U32Value(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new U32Value(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new U32Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new I64Value(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new I64Value(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new I64Value(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new I64Value(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new I64Value(), new DoubleValue(), new DoubleValue() },
                        
                        new DataValue[] { new U64Value(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new U64Value(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new U64Value(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new U64Value(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new U64Value(), new DoubleValue(), new DoubleValue() },

                        new DataValue[] { new DoubleValue(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U64Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new DoubleValue(), new DoubleValue() } };
                    break;

                case Operator.LeftShift:
                case Operator.RightShift:
                    // The left operand is any scalar, the shift count is one of the four integer
                    // types, and the result has the left operand's type; 24 rows in all.
                    parameterNames = new string[] { "x", "y" };
                    parameterTypes = new DataValue[][] {
                        new DataValue[] { new BooleanValue(), new I32Value(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new U32Value(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new I64Value(), new BooleanValue() },
                        new DataValue[] { new BooleanValue(), new U64Value(), new BooleanValue() },


                        new DataValue[] { new I32Value(), new I32Value(), new I32Value() },
                        new DataValue[] { new I32Value(), new U32Value(), new I32Value() },
                        new DataValue[] { new I32Value(), new I64Value(), new I32Value() },
                        new DataValue[] { new I32Value(), new U64Value(), new I32Value() },

                        new DataValue[] { new U32Value(), new I32Value(), new U32Value() },
                        new DataValue[] { new U32Value(), new U32Value(), new U32Value() },
                        new DataValue[] { new U32Value(), new I64Value(), new U32Value() },
                        new DataValue[] { new U32Value(), new U64Value(), new U32Value() },

                        new DataValue[] { new I64Value(), new I32Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new U32Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new I64Value(), new I64Value() },
                        new DataValue[] { new I64Value(), new U64Value(), new I64Value() },
                        
                        new DataValue[] { new U64Value(), new I32Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new U32Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new I64Value(), new U64Value() },
                        new DataValue[] { new U64Value(), new U64Value(), new U64Value() },

                        new DataValue[] { new DoubleValue(), new I32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U32Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new I64Value(), new DoubleValue() },
                        new DataValue[] { new DoubleValue(), new U64Value(), new DoubleValue() } };
                    break;

                case Operator.SubsequenceCall:
                    // Subsequence signatures come from the called sequence, which
                    // CompileExpression handles before it reaches the signature lookup.
                    throw new ArgumentException("Cannot use GetOperatorSignatures to get the signature of a subsequence", "operatorToEvaluate");
                
                case Operator.None:
                case Operator.clearlasterror:
                    // No parameters and a Void result.
                    parameterNames = new string[] { };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] {new VoidValue()} };
                    break;
                
                case Operator.deltatus:
                case Operator.iteration:
                case Operator.seqtimeus:
                case Operator.tickcountms:
                case Operator.tickcountus:
                    // No parameters and an I64 result; getlasterror below gives I32, and the time
                    // values after it give Double.
                    parameterNames = new string[] { };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] {new I64Value()} };
                    break;
                
                case Operator.getlasterror:
                    parameterNames = new string[] { };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] {new I32Value()} };
                    break;
                
                case Operator.abstime:
                case Operator.deltat:
                case Operator.seqtime:
                    parameterNames = new string[] { };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] {new DoubleValue()} };
                    break;
                
                case Operator.arraysize:
                    // Any array type gives an I64 count.
                    parameterNames = new string[] { "array" };
                    parameterTypes = new DataValue[][] { 
                        new DataValue[] {new BooleanValueArray(), new I64Value()},
                        new DataValue[] {new I32ValueArray(), new I64Value()},
                        new DataValue[] {new U32ValueArray(), new I64Value()},
                        new DataValue[] {new I64ValueArray(), new I64Value()},
                        new DataValue[] {new U64ValueArray(), new I64Value()},
                        new DataValue[] {new DoubleValueArray(), new I64Value()}};
                    break;
                
                case Operator.acos:
                case Operator.acosh:
                case Operator.acot:
                case Operator.acoth:
                case Operator.acsc:
                case Operator.acsch:
                case Operator.asec:
                case Operator.asech:
                case Operator.asin:
                case Operator.asinh:
                case Operator.atan:
                case Operator.atanh:
                case Operator.ceil:
                case Operator.cos:
                case Operator.cosh:
                case Operator.cot:
                case Operator.coth:
                case Operator.csc:
                case Operator.csch:
                case Operator.exp:
                case Operator.expm1:
                case Operator.fix:
                case Operator.floor:
                case Operator.ln:
                case Operator.ln1p:
                case Operator.log10:
                case Operator.log2:
                case Operator.pow10:
                case Operator.pow2:
                case Operator.recip:
                case Operator.round:
                case Operator.sec:
                case Operator.sech:
                case Operator.sin:
                case Operator.sinh:
                case Operator.sqrt:
                case Operator.tan:
                case Operator.tanh:
                    // Any scalar operand gives a Double.
                    parameterNames = new string[] { "x" };
                    parameterTypes = new DataValue[][] {
                        new DataValue[] {new BooleanValue(), new DoubleValue()},
                        new DataValue[] {new I32Value(), new DoubleValue()},
                        new DataValue[] {new U32Value(), new DoubleValue()},
                        new DataValue[] {new I64Value(), new DoubleValue()},
                        new DataValue[] {new U64Value(), new DoubleValue()},
                        new DataValue[] {new DoubleValue(), new DoubleValue()}};
                    break;
                
                default:
                    parameterNames = new string[] { };
                    parameterTypes = new DataValue[][]{};
                    break;
            }
        }

        internal override bool CheckRemoveProtection(int Index)
        {
            // Returns false for every index.
            return false;
        }
        
        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            // Only Expression children, at any position from 0 through Children.Count, where Count
            // appends.
            return type == typeof(Expression) && index >= 0 && index <= Children.Count;
        }

        /// <summary>
        /// This function (and it's brothers) is to ensure that the string reps of the sub expressions in
        /// this expression don't become dirty.  This function actually copies the string from the cached 
        /// child strings to the main string. 
        /// The string reps of the sub expressions are not updated until the main string is set.
        /// Similarly the sub strings are not kept up-to-date with their child string until the toString is called.
        /// Theoretically this could be going all the way throught the tree to pull the strings up each time
        /// a SubExpression bubbles up a notification, thus yeilding a net neutral performance gain.
        /// Additionally, this performs better than the tree to string case because we only have to recompute the
        /// string for the expression that has actually been modified.
        /// </summary>
        private void SetupEventHandling()
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)Children).CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OperandChanged);
        }

        private void OperandStringChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only ExpressionString changes matter; other properties raised by an operand are
            // ignored.
            Expression changedExpression = sender as Expression;

            // copy the string from the child
            if (args.PropertyName == "ExpressionString")
            {
                string oldString = this.expressionString;

                // The child's position in Children doubles as its cache position, because operands
                // start at child zero.
                int changedIndex = changedExpression.Index;

                // adjust with the offset in which we are cached.
                int start = this.childOffsets[changedIndex];
                
                // find the size of the replaced string
                int replacedSize = this.childStrings[changedIndex].Length;
                
                // find the size of the new string.
                int newSize = changedExpression.expressionString.Length;

                // Splice example: parent "a + foo" with cached operand "foo" at offset 4. When the
                // operand becomes "barbaz", left is "a + ", right is empty, and the result is "a +
                // barbaz".
                string leftString = this.expressionString.Substring(0, start);
                string rightString = this.expressionString.Substring(start + replacedSize);

                this.expressionString = leftString + changedExpression.expressionString + rightString;

                // update the cached version.
                this.childStrings[changedIndex] = changedExpression.ExpressionString;

                // adjust the positions for those who come after.
                for (int i = changedIndex + 1; i < this.childOffsets.Count; i++)
                {
                    // Later operands shift by the size change, which is +3 in that example.
                    this.childOffsets[i] = this.childOffsets[i] + (newSize - replacedSize);
                }

                // Raising ExpressionString here makes this node's parent splice in turn, so a
                // change climbs all the way to the root.
                if (this.expressionString != oldString)
                    OnPropertyChanged(this, new PropertyChangedEventArgs("ExpressionString"));
            }
        }

        private void OperandChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            // Replacing a child is treated as the new child's text changing in place, so its text
            // replaces the cached text at that position. The new child is not hooked for later
            // changes here.
            if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                // All the logic has to do with Replacement.  If we insert or remove children we should
                // not have to do anything.
                // When insertion and/or removal happens, the string version of the Instruction class should be invalidated
                // and rebuilt lazily at save time.

                OperandStringChanged(args.NewItems[0], new PropertyChangedEventArgs("ExpressionString"));
            }
        }

        #region IEquatable<Expression> Members

        /// <summary>
        /// Implements <see cref="System.IEquatable"/> for faster generic comparison
        /// </summary>
        /// <param name="other">The object to compare to.</param>
        /// <returns>True if the objects are equal, otherwise false.</returns>
        public bool Equals(Expression other)
        {
            // Equality goes by text alone, compared ordinally, so "a+b" and "a + b" are unequal.
            if (other == null)
            {
                return false;
            }

            return ExpressionString.Equals(other.ExpressionString);
        }

        /// <summary>
        /// Gets the hash code for comparison
        /// </summary>
        /// <returns>The objects hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes an anonymous object wrapping the text, so equal texts give equal hashes,
            // which matches Equals.
            return new { ExpressionString }.GetHashCode();
        }

        #endregion

        #region Statement overloads

        public override bool Equals(Statement other)
        {
            // Any statement that is not an Expression is unequal.
            Expression e = other as Expression;
            if (e == null)
            {
                return false;
            }
            return Equals(e);
        }

        #endregion

        public static implicit operator Expression(string text)
        {
            // The text is parsed here. Null throws ArgumentNullException from SetString, and
            // unparsable text gives an invalid Expression rather than an exception.
            return new Expression(text);
        }
    }
}

/*
 * Builds the compilation errors and warnings reported for real-time sequence files, and records
 * where each one happened. Static factory methods choose an event code. They then either load the
 * message, details and type for that code through CreateCompilationErrorDataFromResourceFile or
 * build them inline. Each factory passes the node and its format arguments to the one constructor.
 * The constructor turns the node into a source file path and a list of child indices from the root
 * down to the node. Message text is formatted only when it is read. For errors in subexpressions,
 * FindTopLevelExpression moves the reported location up to the outermost expression.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Text;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using RTSDPropertiesResources = NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties.Resources;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// This class can be accessed in the event handler for a compilation error and provides you more information about the compilation error.
    /// </summary>
    public class CompilationEvent
    {
        /// <summary>
        /// Empty when no node or no root is known. SetSourceFile can replace it after construction.
        /// </summary>
        private String sourcefile;
        /// <summary>
        /// Child indices from the root down to the event's node. The root itself adds no index, so
        /// an event on the root has an empty list.
        /// </summary>
        private List<int> sourcenodepath;
        /// <summary>
        /// Supplies the code, type, details and message template. The template holds
        /// composite-format placeholders such as {0}, filled from parameters.
        /// </summary>
        private CompilationErrorData compilationErrorData;
        /// <summary>
        /// Format arguments in placeholder order, with {0} as the first element. They are kept as
        /// objects and turned into text only when Message is read.
        /// </summary>
        private object[] parameters;

        /// <summary>
        /// Creates a new compilation event instance.
        /// </summary>
        /// <param name="compilationErrorData">The compilation error data for this specific event</param>
        /// <param name="source">Relative parent within tree of BaseNode objects</param>
        /// <param name="parameters">Additional parameters that may should be contained as a part of the error or warning.</param>
        internal CompilationEvent(CompilationErrorData compilationErrorData, BaseNode source, params object[] parameters)
        {
            // Stays empty if no node is given or the node has no root.
            this.sourcefile = String.Empty;
            if (source == null)
            {
                this.sourcenodepath = new List<int>();
            }
            else
            {
                if (source.Root != null) this.sourcefile = source.Root.FilePath;
                this.sourcenodepath = new List<int>();
                // Walks up to the node with no parent, recording each node's Index before moving
                // up, so the parentless root is never added. Example: a node at index 2, whose
                // parent sits at index 0 under the root, collects [2, 0]. The reversal below turns
                // that into [0, 2].
                while (source.Parent != null)
                {
                    this.sourcenodepath.Add(source.Index);
                    source = source.Parent;
                }
                // Source file already captured as a separate property - Dump it here and reverse the sourcenodepath.
                this.sourcenodepath.Reverse();
            }

            this.compilationErrorData = compilationErrorData;
            // Stored as given. A call with no extra arguments yields an empty array, so a template
            // without placeholders formats unchanged.
            this.parameters = parameters;
        }

        /// <summary>
        /// Returns the code associated with the compilation event.
        /// </summary>
        public CompilationEventCode Code
        {
            get
            {
                // Comes straight from the error data, where each factory stores the code it was
                // called for.
                return this.compilationErrorData.CompilationEventCode;
            }
        }

        /// <summary>
        /// Returns the type of the compilation event.
        /// </summary>
        public CompilationEventType EventType
        {
            get
            {
                return this.compilationErrorData.CompilationEventType;
            }
        }

        /// <summary>
        /// Path to the VeriStand RTS file in which the compilation event occurred.
        /// </summary>
        public String SourceFile
        {
            get
            {
                return sourcefile;
            }
        }

        /// <summary>
        /// Path to the element within the VeriStand RTS file in which the compilation event occurred.
        /// </summary>
        public Int32[] SourceNodePath
        {
            get
            {
                // ToArray returns a new array on each call, so a caller changing it does not alter
                // the stored path.
                return this.sourcenodepath.ToArray();
            }
        }

        /// <summary>
        /// Returns the custom message text for a compilation event if one was provided during compilation.
        /// </summary>
        public String Message
        {
            get
            {
                // Formatted on every read with the current culture, so numbers among the arguments
                // follow the culture active at read time. A placeholder index beyond the argument
                // count makes String.Format throw FormatException.
                return GetMessageFromCode(compilationErrorData.Message, this.parameters);
            }
        }

        /// <summary>
        /// Retrieves the details for this compilation event.
        /// </summary>
        public String Details
        {
            get
            {
                return compilationErrorData.Details;
            }
        }

        /// <summary>
        /// Returns a string that represents the CompilationEvent.
        /// </summary>
        /// <returns>A string that represents the current CompilationEvent.</returns>
        public override String ToString()
        {
            // Returns the same text as Message, so the same formatting rules and failures apply.
            return Message;
        }

        /// <summary>
        /// Sets the SourceFile property with this compilation event - This is used for the NodeParsed or NodeVisited event handlers since the root node isn't set.
        /// </summary>
        /// <param name="newSourceFile"></param>
        internal void SetSourceFile(String newSourceFile)
        {
            // Overrides the file taken from the node's root in the constructor. The node path is
            // left as it was.
            this.sourcefile = newSourceFile;
        }

        /// <summary>
        /// Retrieves an event message via it's event code.  If the message contains parameters, they can be provided as well.
        /// </summary>
        /// <param name="code">Compilation event code</param>
        /// <param name="parameters">Message parameters to use when formatting the event</param>
        /// <returns>Formatted message text</returns>
        private static String GetMessageFromCode(String code, params object[] parameters)
        {
            // Here code is the message template, not the event code. Example: a template such as
            // "{0} is undeclared" with the argument "x" gives "x is undeclared".
            return String.Format(CultureInfo.CurrentCulture, code, parameters);
        }

        /// <summary>
        /// Returns the top-level parent expression surrounding a subexpression.
        /// </summary>
        /// <param name="subExpression">The subexpression whose top level parent is desired.</param>
        /// <returns>The top-level parent expression of the given subexpression.</returns>
        private static Expression FindTopLevelExpression(Expression subExpression)
        {
            // A null input gives null, which the constructor treats as no location: an empty file
            // and an empty path.
            if (subExpression == null)
            {
                return null;
            }

            // If we are at the top level expression, we will return the node itself
            // Otherwise get the parent upwards until it returns the top level node
            while (subExpression.Parent != null && subExpression.Parent is Expression)
            {
                subExpression = (Expression)subExpression.Parent;
            }
            // Climbing stops at the first parent that is not an Expression, so the result is the
            // outermost expression of that tree. Example: for a subexpression two levels deep, two
            // steps reach the outermost expression.
            return subExpression;
        }

        /// <summary>
        /// Converts the string version of a CompilationEventType into the enum value.
        /// </summary>
        /// <param name="type">String version of compilation event type</param>
        /// <returns>Actual event type</returns>
        private static CompilationEventType GetCompilationEventType(String type)
        {
            // The string must name a CompilationEventType member as EnumUtils reads it. No
            // fallback value is passed here.
            return (CompilationEventType)EnumUtils.EnumValueOf(type, typeof(CompilationEventType));
        }

        /// <summary>
        /// Creates compilation error data from resource file.
        /// </summary>
        /// <param name="code">Compilation code used to retrieve message and description</param>
        /// <returns>Compilation event data instance</returns>
        private static CompilationErrorData CreateCompilationErrorDataFromResourceFile(CompilationEventCode code)
        {
            // Resource keys come from this string: the message uses the string itself, the details
            // use it plus "_detail", and the type uses it plus "_type".
            String enumCode = EnumUtils.StringValueOf(code);
            String message;
            String details;
            String type;
            // Each lookup is guarded separately. A MissingManifestResourceException on one key
            // gives fallback text for that field, and the other lookups still run.
            try
            {
                message = RTSDPropertiesResources.ResourceManager.GetString(enumCode);
            }
            catch (MissingManifestResourceException)
            {
                // Fallback text uses the invariant culture and names the key that was looked for,
                // so the missing entry can be found.
                message = String.Format(CultureInfo.InvariantCulture, "{0}: Message key doesn't exist", enumCode);
            }
            try
            {
                details = RTSDPropertiesResources.ResourceManager.GetString(enumCode + "_detail");
            }
            catch (MissingManifestResourceException)
            {
                details = String.Format(CultureInfo.InvariantCulture, "{0}: Detail Key doesn't exist", enumCode + "_detail");
            }
            try
            {
                type = RTSDPropertiesResources.ResourceManager.GetString(enumCode + "_type");
            }
            catch (MissingManifestResourceException)
            {
                type = String.Format(CultureInfo.InvariantCulture, "{0}: Type Key doesn't exist", enumCode + "_type");
            }
            // The text under the "_type" key is mapped to CompilationEventType, with Error handed
            // to EnumUtils as the fallback value. The event code is kept as given.
            return new CompilationErrorData(message,
                                            details,
            (CompilationEventType)EnumUtils.EnumValueOf(RTSDPropertiesResources.ResourceManager.GetString(enumCode + "_type"), typeof(CompilationEventType), CompilationEventType.Error),
                                            code);
        }

        internal static CompilationEvent AliasDoesNotExist(Expression source)
        {
            // Every factory passes the node to the constructor as the location and the rest as
            // format arguments. Their order must match the placeholders in the resource text for
            // that code; here the identifier is {0}.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.AliasDoesNotExist), source, source.Identifier);
        }

        internal static CompilationEvent AliasMaskedByBuiltInFunction(Reference source)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.AliasMaskedByBuiltInFunction), source, source.Alias);
        }

        internal static CompilationEvent AmbiguousAlias(RealTimeSequence source, String alias, String mappingsList)
        {
            // The location is the sequence's References node, not the sequence itself. {0} is the
            // alias and {1} the mapping list text.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.AmbiguousAlias), source.References, alias, mappingsList);
        }

        internal static CompilationEvent AmbiguousCall(Expression Source)
        {
            // The expression appears twice: its Identifier as {0} and the expression object as
            // {1}, which is formatted through its own ToString.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.AmbiguousCall),
                                        Source,
                                        Source.Identifier,
                                        Source);
        }

        internal static CompilationEvent ArrayParameterTypeMismatch(Expression Source, DataType Expected, DataType Actual)
        {
            // The event is located at the outermost expression, while the faulty subexpression
            // stays an argument. Arguments: {0} subexpression, {1} actual type, {2} expected type,
            // {3} outermost expression. Actual comes before Expected.
            Expression topLevelNode = FindTopLevelExpression(Source);
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.ArrayParameterTypeMismatch), topLevelNode, Source, Actual, Expected, topLevelNode);
        }

        internal static CompilationEvent ArrayPassedAsScalar(Expression Source)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // {0} is the subexpression passed as a scalar and {1} the outermost expression holding
            // it.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.ArrayPassedAsScalar), topLevelNode, Source, topLevelNode);
        }

        internal static CompilationEvent AssignmentToNonLValue(Expression LHS)
        {
            Expression topLevelNode = FindTopLevelExpression(LHS);
            // Here the outermost expression is {0} and the left-hand side is {1}, the reverse of
            // the order used by the array factories above.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.AssignmentToNonLValue), topLevelNode, topLevelNode, LHS);
        }

        internal static CompilationEvent ConditionalExpressionTypeMismatch(Expression Source)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // Reads the operands at positions 1 and 2, so Source must have at least three
            // operands. No outermost expression is passed as an argument.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.ConditionalExpressionTypeMismatch), topLevelNode, Source, Source.Operands[1], Source.Operands[2]);
        }

        internal static CompilationEvent DuplicateTaskName(Task Source)
        {
            // {0} is the repeated task name, and the location is the task node itself.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.DuplicateTaskName), Source, Source.TaskName);
        }

        internal static CompilationEvent DuplicateLoggingConfigurationNames(BaseNode Source, String configurationName, Int32 NameCount)
        {
            // NameCount is passed as {1} and formatted with the current culture when Message is
            // read.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.DuplicateLoggingConfigurationNames), Source, configurationName, NameCount);
        }

        internal static CompilationEvent EmptyLoggingConfiguration(BaseNode Source, String configurationName)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.EmptyLoggingConfiguration), Source, configurationName);
        }

        internal static CompilationEvent EmptyFolderOrFilePath(BaseNode source)
        {
            // No format arguments, so the resource text for this code is used as it stands.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.EmptyFolderOrFilePath), source);
        }

        internal static CompilationEvent InvalidFolderOrFilePath(BaseNode Source)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.InvalidFolderOrFilePath), Source);
        }

        internal static CompilationEvent IncompatibleParameterType(Expression SequenceCall, Int32 ParameterIndex, DataType ParameterType)
        {
            Expression topLevelNode = FindTopLevelExpression(SequenceCall);
            // ParameterIndex is zero-based for Operands but shown one-based: index 0 reads
            // Operands[0] and prints 1. Arguments: {0} operand, {1} parameter type, {2} position,
            // {3} call expression.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.IncompatibleParameterType), topLevelNode, SequenceCall.Operands[ParameterIndex], ParameterType, ParameterIndex + 1, SequenceCall);
        }

        internal static CompilationEvent IncompatibleOperandType(Expression Source, Int32 OperandIndex, DataType Expected, DataType Actual)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // The operand index is {0} and is passed as given, not shifted by one as in
            // IncompatibleParameterType. Expected is {2} and Actual is {3}.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.IncompatibleOperandType), topLevelNode, OperandIndex, Source, Expected, Actual);
        }

        internal static CompilationEvent IndexingScalar(Expression Source)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // {0} is the indexed identifier and {1} the outermost expression.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.IndexingScalar), topLevelNode, Source.Identifier, topLevelNode);
        }

        internal static CompilationEvent InvalidChannelMapping(BaseNode Source, String Mapping, Int32 Index, String RealTimeSequenceName)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.InvalidChannelMapping), Source, Mapping, Index, RealTimeSequenceName);
        }

        internal static CompilationEvent InvalidChannelReferenceMapping(BaseNode Source, String Mapping)
        {
            // Source is read as a ChannelReferenceDeclaration for its Identifier, so callers pass
            // that node type. The mapping text is {0} and the identifier is {1}.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.InvalidChannelReferenceMapping), Source, Mapping, (Source as ChannelReferenceDeclaration).Identifier);
        }

        internal static CompilationEvent ChannelReferenceTypeMismatch(BaseNode Source, String Mapping)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.ChannelReferenceTypeMismatch), Source, Mapping, (Source as ChannelReferenceDeclaration).Identifier);
        }

        internal static CompilationEvent InvalidExpression(Expression Source, String Reason)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // Reason is caller text passed as {1}. Format arguments are not parsed, so braces in
            // it are printed as written.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.InvalidExpression), topLevelNode, Source, Reason);
        }

        internal static CompilationEvent InvalidTestExpressionType(BaseNode Source, Expression Expression)
        {
            // {2} is the runtime class name of the node, taken through GetType.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.InvalidTestExpressionType), Source, Expression, Source.GetType().Name);
        }

        internal static CompilationEvent InvalidLoggingConfigurationName(BaseNode Source, String LoggingConfigurationName)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.InvalidLoggingConfigurationName), Source, LoggingConfigurationName);
        }

        internal static CompilationEvent MismatchedCaseValueType(CaseStatement Source, DataType CaseValue, DataType SwitchExpressionValue)
        {
            // Casts the case statement's grandparent to Switch, so the case must sit two levels
            // below a Switch node or an InvalidCastException follows. That switch's test
            // expression becomes {3}.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.MismatchedCaseValueType), Source, Source.CaseValue, CaseValue, SwitchExpressionValue, ((Switch)Source.Parent.Parent).TestExpression);
        }

        internal static CompilationEvent MacroFileNotFound(BaseNode Source, String Path)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.MacroFileNotFound), Source, Path);
        }

        internal static CompilationEvent NoMatchingSignature(Expression Source, DataType[] OperandTypes)
        {
            Expression topLevelExpressionNode = FindTopLevelExpression(Source);
            StringBuilder StringBuilder = new StringBuilder();
            // Joins the types with ", " and no trailing separator. Types A and B give "A, B", a
            // single type gives just its text, and an empty array gives an empty string.
            for (int i = 0; i < OperandTypes.Length; i++)
            {
                if (i == 0)
                {
                    StringBuilder.Append(OperandTypes[i]);
                }
                else
                {
                    StringBuilder.AppendFormat(CultureInfo.InvariantCulture, ", {0}", OperandTypes[i]);
                }
            }
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.NoMatchingSignature), topLevelExpressionNode, Source, Source.Operation, StringBuilder.ToString());
        }

        internal static CompilationEvent NonIntegerArrayIndex(Expression Source)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // Operand 1 is the index expression, given as {0}, so Source must have at least two
            // operands.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.NonIntegerArrayIndex), topLevelNode, Source.Operands[1], topLevelNode);
        }

        internal static CompilationEvent NonIntegralIterationsExpression(ForLoop Source)
        {
            // The iterations expression itself is {0}.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.NonIntegralIterationsExpression), Source, Source.Iterations);
        }

        internal static CompilationEvent NonLValuePassedByReference(Expression Source, Int32 ParameterIndex)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // Uses the same one-based position as IncompatibleParameterType: {0} operand, {1}
            // position, {2} call.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.NonLValuePassedByReference), topLevelNode, Source.Operands[ParameterIndex], ParameterIndex + 1, Source);
        }

        internal static CompilationEvent NonScalarSwitchExpression(Switch Source)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.NonScalarSwitchExpression), Source, Source.TestExpression);
        }

        internal static CompilationEvent NonScalarCaseValue(CaseStatement Source)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.NonScalarCaseValue), Source, Source.CaseValue);
        }

        internal static CompilationEvent ProjectFileNotFound(BaseNode Source, String Path)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.ProjectFileNotFound), Source, Path);
        }

        internal static CompilationEvent Recursion(RealTimeSequence TopLevelSequence, String RecursivePath)
        {
            // Located at the top-level sequence. RecursivePath is caller-built text passed as {0}.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.Recursion), TopLevelSequence, RecursivePath);
        }

        internal static CompilationEvent ReferenceParameterTypeMismatch(Expression Source, DataType Expected, DataType Actual)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // Same argument order as ArrayParameterTypeMismatch: the actual type comes before the
            // expected type.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.ReferenceParameterTypeMismatch), topLevelNode, Source, Actual, Expected, topLevelNode);
        }

        internal static CompilationEvent ReferencePathHasInvalidCharacters(Reference Source)
        {
            // Located at the Reference node, with its Path as {0}.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.ReferencePathHasInvalidCharacters), Source, Source.Path);
        }

        internal static CompilationEvent ReferencePathIsNotAbsolute(Reference Source)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.ReferencePathIsNotAbsolute), Source, Source.Path);
        }

        internal static CompilationEvent ScalarArrayExpression(ForEachLoop Source)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.ScalarArrayExpression), Source, Source.ArrayExpression);
        }

        internal static CompilationEvent ScalarPassedAsArray(Expression Source)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // {0} is the subexpression and {1} the outermost expression, as in
            // ArrayPassedAsScalar.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.ScalarPassedAsArray), topLevelNode, Source, topLevelNode);
        }

        internal static CompilationEvent SequenceFileDoesNotExist(Reference Source, String Path)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.SequenceFileDoesNotExist), Source, Path);
        }

        internal static CompilationEvent TaskDoesNotExist(BaseNode Source, String TaskName)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.TaskDoesNotExist), Source, TaskName);
        }

        internal static CompilationEvent TopLevelSequenceFileDoesNotExist(String Path)
        {
            // No node is given, so the event has an empty source file and node path unless
            // SetSourceFile sets a file later.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.TopLevelSequenceFileDoesNotExist), null, Path);
        }

        internal static CompilationEvent TopLevelSequenceFileDoesNotExist(BaseNode Source, String Path)
        {
            // Overload for when a node is known, so the location gets filled in.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.TopLevelSequenceFileDoesNotExist), Source, Path);
        }

        internal static CompilationEvent VariableRedeclaration(BaseNode Source, String VariableName)
        {
            // Uses the VariableRedeclared code, so the resource keys come from that name.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.VariableRedeclared), Source, VariableName);
        }

        internal static CompilationEvent VariableUndeclared(BaseNode Source, String VariableName)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.VariableUndeclared), Source, VariableName);
        }

        internal static CompilationEvent UndefinedCommandShellCommand(BaseNode Source, String additionalInfo)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.UndefinedCommandShellCommand), Source, additionalInfo);
        }

        internal static CompilationEvent CommandShellWaitOnCompleteHasToBeTrue(BaseNode Source)
        {
            // No arguments, so the resource message is used without substitution.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.CommandShellWaitOnCompleteHasToBeTrue), Source);
        }

        internal static CompilationEvent VoidCaseValue(CaseStatement Source)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.VoidCaseValue), Source, Source.CaseValue);
        }

        internal static CompilationEvent VoidSwitchExpression(Switch Source)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.VoidSwitchExpression), Source, Source.TestExpression);
        }

        internal static CompilationEvent VoidReturnUsedInEvaluation(BaseNode Source, String RealTimeSequenceName)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.VoidReturnUsedInEvaluation), Source, RealTimeSequenceName);
        }

        internal static CompilationEvent WorkspaceToolNotFound(BaseNode Source, String Path)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.WorkspaceToolNotFound), Source, Path);
        }

        internal static CompilationEvent VoidUsedAsValue(Expression Source)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // Only the subexpression is an argument; the outermost expression serves just as the
            // location.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.VoidUsedAsValue), topLevelNode, Source);
        }

        internal static CompilationEvent WrongNumberOfArguments(Expression Source, Int64 Expected, Int64 Found)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // Arguments: {0} subexpression, {1} outermost expression, {2} expected count, {3}
            // found count.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.WrongNumberOfArguments), topLevelNode, Source, topLevelNode, Expected, Found);
        }

        internal static CompilationEvent WrongNumberOfOperands(Expression Source, Int64 Expected, Int64 Actual)
        {
            Expression topLevelNode = FindTopLevelExpression(Source);
            // The operator text from GetOperatorString is {1}. After it, Actual comes before
            // Expected, as {2} and {3}.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.WrongNumberOfOperands), topLevelNode, Source, Source.Operation.GetOperatorString(), Actual, Expected);
        }

        internal static CompilationEvent WrongNumberOfParameterMappings(BaseNode Source, String RealTimeSequenceName, Int64 Expected, Int64 Found)
        {
            // {0} is the sequence name, {1} the expected count and {2} the found count.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.WrongNumberOfParameterMappings), Source, RealTimeSequenceName, Expected, Found);
        }

        internal static CompilationEvent InvalidURL(BaseNode Source, String server)
        {
            // The server text is {0}.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.InvalidURL), Source, server);
        }

        internal static CompilationEvent InvalidMFilePath(BaseNode Source)
        {
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.InvalidMFilePath), Source);
        }

        internal static CompilationEvent ModelParameterFileParseError(BaseNode Source, String errorMessage)
        {
            // The caller's text is the format's only argument, so braces in it come out as
            // written. No details are given and the type is always Error, without any resource
            // lookup.
            return new CompilationEvent(new CompilationErrorData("{0}", String.Empty, CompilationEventType.Error, CompilationEventCode.ModelParameterFileParseError), Source, errorMessage);
        }

        internal static CompilationEvent NegativePreTriggerDuration(BaseNode Source)
        {
            // The message text is read straight from the resource property. Details are empty and
            // the type is fixed to Error rather than looked up. With no arguments, any placeholder
            // in that text would make formatting throw.
            return new CompilationEvent(new CompilationErrorData(RTSDPropertiesResources.NegativePreTriggerDuration, String.Empty, CompilationEventType.Error, CompilationEventCode.NegativePreTriggerDuration), Source);
        }

        internal static CompilationEvent NegativePostTriggerDuration(BaseNode Source)
        {
            return new CompilationEvent(new CompilationErrorData(RTSDPropertiesResources.NegativePostTriggerDuration, String.Empty, CompilationEventType.Error, CompilationEventCode.NegativePostTriggerDuration), Source);
        }

        internal static CompilationEvent TimestampSegmentWarning(BaseNode Source)
        {
            // The only factory here that sets the type to Warning directly, without a resource
            // lookup.
            return new CompilationEvent(new CompilationErrorData(RTSDPropertiesResources.TimestampSegmentWarning, String.Empty, CompilationEventType.Warning, CompilationEventCode.TimestampSegmentWarning), Source);
        }

        internal static CompilationEvent LocalDeclarationError(BaseNode Source, String errorMessage, String variableName)
        {
            // The caller's errorMessage becomes the template, so it may refer to variableName as
            // {0}. Any other braces in it must be escaped for formatting to succeed.
            return new CompilationEvent(new CompilationErrorData(errorMessage, String.Empty, CompilationEventType.Error, CompilationEventCode.LocalDeclarationError), Source, variableName);
        }

        internal static CompilationEvent SequenceFileParseError(BaseNode source, String file, String details)
        {
            // {0} is the file and {1} the parser details. This details text goes into the message
            // arguments, not the Details property, which comes from resources.
            return new CompilationEvent(CreateCompilationErrorDataFromResourceFile(CompilationEventCode.SequenceFileParseError), source, file, details);
        }
    }
}

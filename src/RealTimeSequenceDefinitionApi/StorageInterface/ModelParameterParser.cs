/*
 * Turns a delimited parameter file of name and value lines into named arrays of doubles for a
 * model target. The constructor reads the raw name and value columns. ParseFile must then run
 * once: it inlines subscript files, swaps brace-wrapped names for generated aliases, and sorts
 * each line into a constant, a matrix or an expression. Constants and expressions become locals
 * and assignment statements of a scratch real-time sequence, which is compiled, run for one time
 * step on a private virtual machine and read back. Matrix elements that name other parameters are
 * evaluated through temporary locals the same way. GetModelParameters is allowed only after
 * parsing; it applies an optional alias file and keeps only the names the target reports.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using DataValue = NationalInstruments.VeriStand.Data.DataValue;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.StorageInterface
{
    /// <summary>
    /// Instances are single use: the state moves from Constructed to Parsed exactly once, and the
    /// name, value and data lists are replaced wholesale along the way.
    /// </summary>
    internal class ModelParameterParser
    {
        private string m_fileName;
        /// <summary>
        /// Path of an optional second delimited file whose first column holds names and whose
        /// second column holds the names to use in their place; an empty value turns aliasing off.
        /// </summary>
        private string m_aliasFile;
        /// <summary>
        /// Name handed to IModelManager2.GetParametersList in GetModelParameters.
        /// </summary>
        private string m_target;
        /// <summary>
        /// When true, GetModelParameters leaves out names the target does not list instead of
        /// throwing, so helper values used only inside expressions can stay in the file.
        /// </summary>
        private bool m_allowTempVariables;
        private char m_delimiter;

        private ParameterFileParser m_parser;
        /// <summary>
        /// Parallel to m_paramVals, one entry per file line. After ParseFile it is replaced by the
        /// result names, which are parallel to m_paramData.
        /// </summary>
        private List<string> m_paramNames;
        /// <summary>
        /// Raw value text. ProcessMatrix consumes a full matrix's text in place and leaves it empty
        /// once the closing bracket is read, and RecursiveExpressionSyntaxCheck relies on that
        /// empty text to spot a matrix used as a scalar.
        /// </summary>
        private List<string> m_paramVals;
        /// <summary>
        /// Stays empty until ParseFile replaces it with one array per result name.
        /// </summary>
        private List<DataArray> m_paramData;
        /// <summary>
        /// Scratch sequence holding one local per scalar name and one per matrix element that
        /// refers to another parameter.
        /// </summary>
        private RealTimeSequence m_rts;
        /// <summary>
        /// Assignment statements, added to the sequence's main block in file order, so later lines
        /// see values set by earlier ones.
        /// </summary>
        private List<Expression> m_exp;
        /// <summary>
        /// Files already on the subscript chain; a parser whose own file is in this list refuses to
        /// be built.
        /// </summary>
        private List<string> m_callStack;

        // This dictionary is used to map user defined invalid syntax identifiers
        // to auto generated identifiers that will be used when parsing parameter files
        private Dictionary<string, string> m_invalidIdentifiersDictionary;
        /// <summary>
        /// Suffix for the next generated alias; it only ever increases.
        /// </summary>
        private int m_uniqueIdentifierCounter;

        /// <summary>
        /// VM variable index at which ParseFile starts reading locals back, one index per local in
        /// declaration order.
        /// </summary>
        internal const int StartIndexForVMVariables = 2;
        /// <summary>
        /// A parameter name wrapped in these braces is replaced by a generated alias while parsing
        /// and restored without the braces afterwards.
        /// </summary>
        internal const char StartTokenForInvalidSyntaxIdentifiers = '{';
        internal const char EndTokenForInvalidSyntaxIdentifiers = '}';
        /// <summary>
        /// Generated aliases are this prefix plus the counter, so the first one is
        /// NIVeriStandTempAlias0.
        /// </summary>
        internal const string PrefixForTempAliases = "NIVeriStandTempAlias";
        /// <summary>
        /// A line whose name is exactly this keyword carries a file path as its value;
        /// AddSubscripts splices that file's lines in its place.
        /// </summary>
        internal const string RecursiveFileCommand = "subscript";

        /// <summary>
        /// Guards the call order: ParseFile only from Constructed, GetModelParameters only from
        /// Parsed.
        /// </summary>
        private MPPInternalState m_internalState;
        private enum MPPInternalState
        {
            Constructed,
            Parsed
        }

        /// <summary>
        /// Function names an expression may not call; RecursiveExpressionSyntaxCheck rejects any
        /// node whose text before its first '(' matches one of these.
        /// </summary>
        internal enum DisallowedFunctionNames
        {
            abstime,
            arraysize,
            clearfault,
            deltat,
            deltatus,
            fault,
            iteration,
            seqtime,
            seqtimeus,
            tickcountms,
            tickcountus
        }

        /// <summary>
        /// Local names built as prefix + matrix name + "_" + flat element index. ParseFile takes the
        /// prefix off and splits at the last '_' to find the matrix and slot.
        /// </summary>
        internal const string TempMatrixVariablePrefix = "NIVSTEMPMATRIXVARIABLE_";

        /// <summary>
        /// One virtual machine per parser; ParseFile deploys the scratch sequence on it and
        /// undeploys it again.
        /// </summary>
        private NationalInstruments.VeriStand.VirtualMachine.VMWrapper m_VirtualMachine;

        internal ModelParameterParser(string inputFileName)
            : this(inputFileName, '\t')
        {}

        internal ModelParameterParser(string inputFileName, char delim)
        {
            this.m_VirtualMachine = new NationalInstruments.VeriStand.VirtualMachine.VMWrapper();

            this.FileName = inputFileName;
            this.AliasFile = string.Empty;
            this.Target = "Controller";
            this.m_allowTempVariables = false;
            this.Delimiter = delim;

            // The extension is everything after the last '.', compared case-sensitively. A name
            // without a '.' yields the whole name and is rejected, and only "txt" has a reader.
            string extension = inputFileName.Substring(inputFileName.LastIndexOf('.') + 1);
            switch (extension)
            {
                case "txt":
                    this.m_parser = new ParameterTextFileParser(this.m_fileName, this.Delimiter);
                    break;
                default:
                    throw new ParameterFileParseException(String.Format(Resources.ParamFileUnsupportedFileType, extension));
            }

            // Reads the whole file here, so format errors surface at construction and later steps
            // work only on the lists.
            this.m_parser.ExtractData(out this.m_paramNames, out this.m_paramVals);
            this.m_paramData = new List<DataArray>();
            this.m_rts = new RealTimeSequence();
            this.m_exp = new List<Expression>();
            this.m_callStack = new List<string>();
            this.m_invalidIdentifiersDictionary = new Dictionary<string, string>();
            this.m_uniqueIdentifierCounter = 0;

            this.m_internalState = MPPInternalState.Constructed;
        }

        /// <summary>
        /// Used for subscript files. The chained constructor reads the file before the recursion
        /// check runs, and the inherited call stack then replaces the fresh empty one.
        /// </summary>
        private ModelParameterParser(string inputFileName, char delim, string[] previousCallStack)
            : this(inputFileName, delim)
        {
            List<string> callStackList = new List<string>(previousCallStack);
            this.m_callStack = callStackList;
            // Finding this file already on the chain means a cycle, such as A including B
            // including A. The message names the stack entry before the last one (or the first, if
            // there is only one) and this file.
            if (this.m_callStack.IndexOf(inputFileName) != -1)
            {
                throw new ParameterFileParseException(String.Format(Resources.ParamFileRecursionError,
                    this.m_callStack[Math.Max(this.m_callStack.Count - 2, 0)], inputFileName));
            }
        }

        internal string FileName
        {
            get { return this.m_fileName; }
            set { this.m_fileName = value; }
        }

        internal string AliasFile
        {
            get { return this.m_aliasFile; }
            set { this.m_aliasFile = value; }
        }

        internal string Target
        {
            get { return this.m_target; }
            set { this.m_target = value; }
        }

        internal bool AllowTemporaryVariables
        {
            get { return this.m_allowTempVariables; }
            set { this.m_allowTempVariables = value; }
        }

        internal char Delimiter
        {
            get { return this.m_delimiter; }
            set { this.m_delimiter = value; }
        }

        /// <summary>
        /// Before ParseFile these are the raw file names. Afterwards they are the result names:
        /// full matrices first in file order, then scalars in local declaration order, with brace
        /// aliases turned back into the bare names.
        /// </summary>
        internal List<string> ParamNames
        {
            get { return this.m_paramNames; }
        }

        internal List<DataArray> ParamData
        {
            get { return this.m_paramData; }
        }

        /// <summary>
        /// Matrix entries in this list are consumed to empty, or stripped of their brackets, during
        /// parsing.
        /// </summary>
        internal List<string> ParamVals
        {
            get { return this.m_paramVals; }
        }

        /// <summary>
        /// Requires ParseFile to have run. Applies the alias file to m_paramNames in place, then
        /// keeps only the names the target lists and returns them as parallel arrays in their
        /// existing order.
        /// </summary>
        internal void GetModelParameters(IModelManager2 manager, out string[] names, out DataArray[] values)
        {
            if (this.m_internalState == MPPInternalState.Parsed)
            {
                // handle possible alias
                this.HandleAliasing();

                List<string> paramNamesList = new List<string>();
                List<DataArray> paramData = new List<DataArray>();

                string[] modelParams;
                Error error = Error.NoError;

                // Asks the model manager for the target's parameter names; any error aborts with
                // its code and message.
                error = manager.GetParametersList(this.Target, out modelParams);

                if (!error.IsError)
                {
                    List<string> modelParamNames = new List<string>(modelParams);
                    for (int i = 0; i < this.m_paramNames.Count; i++)
                    {
                        // Names must match exactly as written after aliasing. An unmatched name
                        // throws, or is silently left out when temporary variables are allowed.
                        if (modelParamNames.IndexOf(this.m_paramNames[i]) != -1)
                        {
                            paramNamesList.Add(this.m_paramNames[i]);
                            paramData.Add(this.m_paramData[i]);
                        }
                        else
                        {
                            if (!this.AllowTemporaryVariables)
                            {
                                throw new ParameterFileParseException(String.Format(Resources.ParamFileParamNameNotMatchedAtTarget, this.m_paramNames[i]));
                            }
                        }
                    }
                }
                else
                {
                    throw new ParameterFileParseException(String.Format(Resources.ParamFileErrorReachingTarget, error.Code, error.Message));
                }

                names = paramNamesList.ToArray();
                values = paramData.ToArray();
            }
            else
            {
                throw new ParameterFileParseException(Resources.ParamFileMustParseBeforeRetrieve);
            }
        }

        /// <summary>
        /// Single use: a second call throws. Subscripts must be inlined before brace aliases are
        /// assigned so that included names get aliases too, and aliases are undone only after the
        /// VM results have been matched by name.
        /// </summary>
        internal void ParseFile()
        {
            if (this.m_internalState == MPPInternalState.Constructed)
            {
                // handle recursive commands
                this.AddSubscripts();

                // handle invalid identifiers
                this.AutoSubstituteForInvalidIdentifiers();

                List<string> paramNames = new List<string>();
                List<DataArray> paramData = new List<DataArray>();

                // During this loop paramNames collects only full matrices. The redeclaration check
                // therefore fires only for a name already used by a multi-element matrix; a
                // repeated constant or expression becomes a later assignment instead.
                for (int index = 0; index < this.m_paramVals.Count; index++)
                {
                    if (paramNames.IndexOf(this.m_paramNames[index]) == -1)
                    {
                        // not repeat of another parameter
                        double doubleTest;
                        // Parsing uses the invariant culture with NumberStyles.Float, so "1.5e3"
                        // is a constant, while "1,5" fails and falls through to the matrix or
                        // expression branch.
                        if (Double.TryParse(this.m_paramVals[index], NumberStyles.Float, CultureInfo.InvariantCulture, out doubleTest))
                        {
                            //this is a constant
                            this.ProcessConstant(index);
                        }
                        else
                        {
                            // The text reader rejects empty value fields, so a first character
                            // exists here.
                            if (this.m_paramVals[index].ElementAt(0) == '[')
                            {
                                //this is a matrix
                                DataArray matrix;
                                this.ProcessMatrix(index, out matrix);
                                // A one-element bracket such as "[5]" comes back null, because it
                                // was handled as a constant and lives among the locals instead.
                                if (matrix != null)
                                {
                                    paramNames.Add(this.m_paramNames[index]);
                                    paramData.Add(matrix);
                                }
                            }
                            else
                            {
                                //this is an expression
                                this.ProcessExpression(index);
                            }
                        }
                    }
                    else
                    {
                        throw new ParameterFileParseException(String.Format(Resources.ParamFileMatrixReDeclaration, this.m_paramNames[index]));
                    }
                }

                // Process model tree
                foreach (Expression e in this.m_exp)
                {
                    this.m_rts.Code.Main.AddStatement(e);
                }

                Dictionary<string, RealTimeSequence> allSequences = new Dictionary<string, RealTimeSequence>();
                allSequences.Add("tempSeq", this.m_rts);

                // Compiled under the fixed name "tempSeq" from a one-entry map.
                Compiler newSeqToCompile = new Compiler("tempSeq", false, allSequences);
                long rtseqInstance = this.m_VirtualMachine.DeployInstance(newSeqToCompile.CompiledInstance);

                ulong ticks = 0;
                // A single step runs every collected assignment once. ticks is passed by reference
                // and is not read afterwards.
                this.m_VirtualMachine.RunUntilNextTimeStep(rtseqInstance, ref ticks);

                int vmVariableIndex = ModelParameterParser.StartIndexForVMVariables;
                // Locals are read back in declaration order, each as 8 bytes holding a double,
                // starting at StartIndexForVMVariables.
                foreach (LocalDeclaration local in this.m_rts.Variables.LocalVariables.Variables)
                {
                    byte[] value = new byte[8];
                    this.m_VirtualMachine.GetVariableValue(rtseqInstance, 0, vmVariableIndex, ref value);
                    // Ordinary locals become one-element arrays with no dimensions. Temporary
                    // matrix locals instead write into a slot of the matrix they belong to.
                    if (!local.Identifier.Contains(ModelParameterParser.TempMatrixVariablePrefix))
                    {
                        paramNames.Add(local.Identifier);
                        DataArray localData = new DataArray();
                        localData.Dim = null;
                        localData.Value = new double[1];
                        localData.Value[0] = BitConverter.ToDouble(value, 0);
                        paramData.Add(localData);
                    }
                    else
                    {
                        // Strips the prefix, then splits at the last '_', so a matrix name may
                        // itself contain underscores: "NIVSTEMPMATRIXVARIABLE_M_x_4" gives matrix
                        // "M_x" and flat index 4.
                        string temp = local.Identifier.Substring(ModelParameterParser.TempMatrixVariablePrefix.Length);
                        string indexString = temp.Substring(temp.LastIndexOf('_') + 1);
                        temp = temp.Substring(0, temp.LastIndexOf('_'));
                        int tempIndex = Int32.Parse(indexString);
                        uint[] matrixDimensionArray = paramData[paramNames.IndexOf(temp)].Dim;
                        // The flat index counts row by row, but ProcessMatrix stores 2-D matrices
                        // column by column. In a 2x3 matrix, index 4 is row 1, column 1, and lands
                        // at 1*2+1 = 3. Index 0 and vectors need no change.
                        if (tempIndex != 0 && matrixDimensionArray != null && matrixDimensionArray.Length >= 2 && matrixDimensionArray[0] > 1 && matrixDimensionArray[1] > 1)
                        {
                            int colIndex = tempIndex % (int)matrixDimensionArray[1];
                            int rowIndex = tempIndex / (int)matrixDimensionArray[1];
                            tempIndex = colIndex * (int)matrixDimensionArray[0] + rowIndex;
                        }
                        paramData[paramNames.IndexOf(temp)].Value[tempIndex] = BitConverter.ToDouble(value, 0);
                    }
                    vmVariableIndex++;
                }

                this.m_VirtualMachine.UndeployInstance(rtseqInstance);

                this.m_paramNames = paramNames;
                this.m_paramData = paramData;

                // handle invalid identifiers (unsubstitution)
                this.UnsubstituteForInvalidIdentifiers();

                this.m_internalState = MPPInternalState.Parsed;
            }
            else
            {
                throw new ParameterFileParseException(Resources.ParamFileCantReParse);
            }
        }

        /// <summary>
        /// Lets other code in the assembly apply the alias file without calling GetModelParameters.
        /// </summary>
        internal void HandleAliasingWrapper()
        {
            this.HandleAliasing();
        }

        /// <summary>
        /// A name already seen on an earlier line gets an assignment statement, so its value
        /// changes when the sequence runs. A first occurrence becomes a local initialised to the
        /// parsed number.
        /// </summary>
        private void ProcessConstant(int index)
        {
            if (this.m_paramNames.IndexOf(this.m_paramNames[index]) < index)
            {
                // temporary variable, set equal to constant
                this.m_exp.Add(new Expression(this.m_paramNames[index] + " = " + this.m_paramVals[index]));
            }
            else
            {
                try
                {
                    this.m_rts.Variables.LocalVariables.AddLocalVariable(
                        new LocalDeclaration(this.m_paramNames[index], new DoubleValue(Double.Parse(this.m_paramVals[index], NumberStyles.Float, CultureInfo.InvariantCulture))));
                }
                catch (ArgumentException e)
                {
                    // Keeps only the first line of the library message.
                    string message = e.Message.Split('\r', '\n')[0];
                    // ++index turns the 0-based list position into a 1-based entry number for the
                    // message.
                    throw new ParameterFileParseException(String.Format(Resources.ParamFileIllegalNameSyntax, ++index, message), e);
                }
            }
        }

        /// <summary>
        /// Rows are separated by ';' and elements by spaces, e.g. "[1 2; 3 4]" gives Dim {2, 2}.
        /// Each ';' must sit directly after a row's last element and be followed by a space,
        /// because tokens are cut at spaces and only then lose a trailing ';' or ']'.
        /// </summary>
        private void ProcessMatrix(int index, out DataArray arr)
        {
            arr = new DataArray();
            // With no space and no ';', a value such as "[5]" loses its brackets and is handled as
            // a constant; the null tells ParseFile not to list it as a matrix.
            if (this.m_paramVals[index].IndexOf(' ') == -1 && this.m_paramVals[index].IndexOf(';') == -1)
            {
                //this is a special matrix
                this.m_paramVals[index] = this.m_paramVals[index].Substring(1, this.m_paramVals[index].Length - 2);
                this.ProcessConstant(index);
                arr = null;
            }
            else
            {
                arr.Dim = new uint[2];
                List<double> data = new List<double>();
                this.m_paramVals[index] = this.m_paramVals[index].Substring(1);
                uint numRows = 0;
                uint numCols = 0;
                uint tempCols;

                // Each pass reads one row. The loop ends once the remaining text holds no space,
                // ';' or ']', which is normally when it is empty.
                while (this.m_paramVals[index].IndexOf(' ') != -1 || this.m_paramVals[index].IndexOf(';') != -1 || this.m_paramVals[index].IndexOf(']') != -1)
                {
                    // Drops the space left over from the previous row's separator.
                    if (this.m_paramVals[index].ElementAt(0) == ' ')
                    {
                        this.m_paramVals[index] = this.m_paramVals[index].Substring(1);
                    }
                    numRows++;

                    // get a temp object to string until next ';'
                    int indexTracker = this.m_paramVals[index].IndexOf(' ');

                    string temp;
                    // The row's first token runs up to the next space. With no space left, it runs
                    // to and including the next ';', or else takes all that remains.
                    if (indexTracker > 0)
                    {
                        temp = this.m_paramVals[index].Substring(0, indexTracker);
                        this.m_paramVals[index] = this.m_paramVals[index].Substring(indexTracker);
                    }
                    else
                    {
                        int semicolonIndex = this.m_paramVals[index].IndexOf(';');
                        if (semicolonIndex == -1)
                        {
                            temp = this.m_paramVals[index];
                            this.m_paramVals[index] = string.Empty;
                        }
                        else
                        {
                            temp = this.m_paramVals[index].Substring(0, semicolonIndex + 1);
                            this.m_paramVals[index] = this.m_paramVals[index].Substring(semicolonIndex + 1);
                        }
                    }

                    tempCols = 0;
                    // Tokens free of ';' and ']' are whole elements; the loop stops at the token
                    // that ends the row.
                    while (!temp.Contains(';') && !temp.Contains(']'))
                    {
                        // the while loop below is where we are parsing elements in matrix rows
                        tempCols++;
                        this.ProcessMatrixElement(temp, index, ref data);

                        // I have decided that having more than one space in the values of
                        // a matrix row is not an error, so we try to get rid of it here
                        indexTracker = this.m_paramVals[index].IndexOf(' ');
                        if (indexTracker == 0)
                        {
                            this.m_paramVals[index] = this.m_paramVals[index].Substring(1);
                            indexTracker = this.m_paramVals[index].IndexOf(' ');
                        }

                        if (indexTracker != -1)
                        {
                            temp = this.m_paramVals[index].Substring(0, indexTracker);
                            this.m_paramVals[index] = this.m_paramVals[index].Substring(indexTracker);
                        }
                        else
                        {
                            // No space left and no ']' means the matrix never closes.
                            if (this.m_paramVals[index].IndexOf(']') == -1)
                            {
                                throw new ParameterFileParseException(String.Format(Resources.ParamFileMatrixClosingBracket, this.m_paramNames[index]));
                            }
                            temp = this.m_paramVals[index];
                            // A lone "]" closes the row with nothing left to parse.
                            if (temp == "]")
                            {
                                this.m_paramVals[index] = string.Empty;
                            }
                        }
                    }

                    // A token such as "4;" or "4]" carries the row's last element, and its final
                    // character is cut off before parsing. A token starting with ';' or ']' adds
                    // no element.
                    if (temp.ElementAt(0) != ';' && temp.ElementAt(0) != ']')
                    {
                        tempCols++;
                        if (temp.ElementAt(temp.Length - 1) == ']')
                        {
                            this.m_paramVals[index] = string.Empty;
                        }
                        temp = temp.Substring(0, temp.Length - 1);
                        this.ProcessMatrixElement(temp, index, ref data);
                    }

                    // Now we check that every row has the same length
                    if (numRows == 1)
                    {
                        numCols = tempCols;
                    }

                    // if not jagged we're good
                    if (numCols != tempCols)
                    {
                        throw new ParameterFileParseException(Resources.ParamFileJaggedArray);
                    }
                }
                arr.Dim[0] = numRows;
                arr.Dim[1] = numCols;

                // 2-D matrices are stored column by column: "[1 2 3; 4 5 6]" gives Value 1 4 2 5 3
                // 6. Row and column vectors keep their parsed order.
                if (arr.Dim[0] > 1 && arr.Dim[1] > 1)
                {
                    arr.Value = new double[arr.Dim[0] * arr.Dim[1]];
                    for (int rowIndex = 0; rowIndex < arr.Dim[0]; rowIndex++)
                    {
                        for (int colIndex = 0; colIndex < arr.Dim[1]; colIndex++)
                        {
                            arr.Value[rowIndex + (colIndex * arr.Dim[0])] = data.ElementAt((int)(rowIndex * arr.Dim[1] + colIndex));
                        }
                    }
                }
                else
                {
                    arr.Value = data.ToArray();
                }
            }
        }

        /// <summary>
        /// Adds "name = value" as an assignment after a syntax and reference check. The name's
        /// first occurrence also declares a local starting at 0, which the assignment overwrites
        /// when the sequence runs.
        /// </summary>
        private void ProcessExpression(int index)
        {
            string temp;
            bool successfulExpressionConversion;
            Expression expressionParameter;

            expressionParameter =
                new Expression(this.m_paramNames[index] + " = " + this.m_paramVals[index], out successfulExpressionConversion, out temp);

            if (!successfulExpressionConversion)
            {
                // ++index makes the reported entry number 1-based.
                throw new ParameterFileParseException(String.Format(Resources.ParamFileExpressionSyntaxError, ++index, temp));
            }

            this.RecursiveExpressionSyntaxCheck(expressionParameter, index);
            this.m_exp.Add(expressionParameter);
            if (this.m_paramNames.IndexOf(this.m_paramNames[index]) >= index)
            {
                // this is the first occurence of this identifier
                // add a temporary local declaration
                try
                {
                    this.m_rts.Variables.LocalVariables.AddLocalVariable(
                        new LocalDeclaration(this.m_paramNames[index], new DoubleValue(0)));
                }
                catch (ArgumentException e)
                {
                    string message = e.Message.Split('\r', '\n')[0];
                    throw new ParameterFileParseException(String.Format(Resources.ParamFileIllegalNameSyntax, ++index, message), e);
                }
            }
        }

        /// <summary>
        /// Replaces each subscript line with the fully expanded lines of the named file, keeping
        /// the lines before, between and after in order. Relative paths resolve against this file's
        /// directory, each included file is expanded recursively before splicing, and the call
        /// stack stops cycles.
        /// </summary>
        private void AddSubscripts()
        {
            if (this.m_paramNames.IndexOf(ModelParameterParser.RecursiveFileCommand) != -1)
            {
                List<string> newParamNames = new List<string>();
                List<string> newParamVals = new List<string>();
                int subIndex = -1;
                for (int i = 0; i < this.m_paramNames.Count; i++)
                {
                    if (this.m_paramNames.IndexOf(ModelParameterParser.RecursiveFileCommand) == -1)
                    {
                        break;
                    }

                    if (this.m_paramNames[i] == ModelParameterParser.RecursiveFileCommand)
                    {
                        // The stack passed down holds this file and every file above it.
                        this.m_callStack.Add(this.FileName);
                        ModelParameterParser subParameterFile;
                        string subFileName;
                        if (!Path.IsPathRooted(this.m_paramVals[i]))
                        {
                            subFileName = Path.Combine(Path.GetDirectoryName(this.FileName), this.m_paramVals[i]);
                        }
                        else
                        {
                            subFileName = this.m_paramVals[i];
                        }

                        try
                        {
                            subParameterFile = new ModelParameterParser(subFileName, this.Delimiter, this.m_callStack.ToArray());
                        }
                        catch (ParameterFileParseException e)
                        {
                            // Any failure to build the included parser is rewrapped with the
                            // subscript's value and 1-based entry number.
                            throw new ParameterFileParseException(String.Format(Resources.ParamFileRecursionFailure, this.m_paramVals[i], ++i, e.Message), e);
                        }

                        subParameterFile.AddSubscripts();

                        //copy all the other data in before recursive command
                        for (int j = subIndex + 1; j < i; j++)
                        {
                            newParamNames.Add(this.m_paramNames[j]);
                            newParamVals.Add(this.m_paramVals[j]);
                        }

                        // add new subfile data in
                        newParamNames.AddRange(subParameterFile.m_paramNames);
                        newParamVals.AddRange(subParameterFile.m_paramVals);

                        subIndex = i;
                    }
                }

                // copy remaining data in file after recursive command
                for (int i = subIndex + 1; i < this.m_paramNames.Count; i++)
                {
                    newParamNames.Add(this.m_paramNames[i]);
                    newParamVals.Add(this.m_paramVals[i]);
                }

                this.m_paramNames = newParamNames;
                this.m_paramVals = newParamVals;
            }
        }

        /// <summary>
        /// This method replaces all invalid identifiers with valid temporary identifiers.
        /// All identifiers enclosed in {} are considered invalid because users should not
        /// expect this to be valid syntax.
        /// </summary>
        private void AutoSubstituteForInvalidIdentifiers()
        {
            // First pass: record every position of each name, note whether any name already uses
            // the alias prefix, and collect the lines whose value contains '{'.
            Dictionary<string, List<int>> paramNameToAllIndices = new Dictionary<string, List<int>>();
            List<int> indicesWithInvalidIdentifiers = new List<int>();
            bool doesParameterNameContainTempPrefix = false;

            // Parse through parameter names and parameter values
            for (int index = 0; index < this.m_paramVals.Count; index++)
            {
                if (this.m_paramNames[index].Contains(ModelParameterParser.PrefixForTempAliases))
                {
                    doesParameterNameContainTempPrefix = true;
                }
                if (paramNameToAllIndices.ContainsKey(this.m_paramNames[index]))
                {
                    paramNameToAllIndices[this.m_paramNames[index]].Add(index);
                }
                else
                {
                    paramNameToAllIndices.Add(this.m_paramNames[index], new List<int> { index });
                }
                if (this.m_paramVals[index].Contains(ModelParameterParser.StartTokenForInvalidSyntaxIdentifiers))
                {
                    indicesWithInvalidIdentifiers.Add(index);
                }
            }

            // Parse through all invalid identifiers
            for (int paramIndex = 0; paramIndex < this.m_paramNames.Count; paramIndex++)
            {
                // A name starting with '{' must end with '}'; otherwise the entry is rejected with
                // its 1-based number.
                if (this.m_paramNames[paramIndex].ElementAt(0) == ModelParameterParser.StartTokenForInvalidSyntaxIdentifiers)
                {
                    if (this.m_paramNames[paramIndex].ElementAt(this.m_paramNames[paramIndex].Length - 1) == ModelParameterParser.EndTokenForInvalidSyntaxIdentifiers)
                    {
                        string tempAlias;
                        // When the file already has names carrying the prefix, counter values are
                        // skipped until the alias is unused; if NIVeriStandTempAlias0 is taken,
                        // the first alias is NIVeriStandTempAlias1.
                        if (doesParameterNameContainTempPrefix)
                        {
                            // to prevent a parameter name such as NIVeriStandTempAlias1 from
                            // being replaced, we check to see if this parameter file contains
                            // an identifier with this prefix and we iterate until we find a
                            // unique parameter name so as to not overwrite existing data
                            do
                            {
                                tempAlias = ModelParameterParser.PrefixForTempAliases + this.m_uniqueIdentifierCounter++;
                            }
                            while (paramNameToAllIndices.ContainsKey(tempAlias));
                        }
                        else
                        {
                            tempAlias = ModelParameterParser.PrefixForTempAliases + this.m_uniqueIdentifierCounter++;
                        }
                        // map temporary alias to user defined invalid identifier and invalid
                        // identifier without start/end tokens (curly braces) for ease of searching
                        this.m_invalidIdentifiersDictionary.Add(tempAlias, this.m_paramNames[paramIndex].Substring(1, this.m_paramNames[paramIndex].Length - 2));
                        foreach (int index in indicesWithInvalidIdentifiers)
                        {
                            // We must only replace parameter value that occur after the invalid identifier declaration
                            if (index > paramIndex)
                            {
                                this.m_paramVals[index] = this.m_paramVals[index].Replace(this.m_paramNames[paramIndex], tempAlias);
                            }
                        }
                        // replace all parameter names with alias or else we will have the exact same parameter declared twice
                        string bracedName = this.m_paramNames[paramIndex];
                        // Every line declaring the same braced name gets the same alias. Those
                        // later lines then no longer start with '{', so each distinct braced name
                        // receives exactly one alias.
                        foreach (int index in paramNameToAllIndices[bracedName])
                        {
                            if (this.m_paramNames[index] == bracedName)
                            {
                                this.m_paramNames[index] = tempAlias;
                            }
                        }
                    }
                    else
                    {
                        throw new ParameterFileParseException(String.Format(Resources.ParamFileAmbiguousCurlyBraces, ++paramIndex));
                    }
                }
            }
        }

        /// <summary>
        /// This method replaces all temporary aliases used for invalid identifiers with
        /// their original declaration. This is done so that parameter names can be
        /// validated against what is on the target.
        /// </summary>
        private void UnsubstituteForInvalidIdentifiers()
        {
            // Only names that are generated aliases change; all others are left as they are.
            for (int i = 0; i < this.m_paramNames.Count; i++)
            {
                if (this.m_invalidIdentifiersDictionary.ContainsKey(this.m_paramNames[i]))
                {
                    this.m_paramNames[i] = this.m_invalidIdentifiersDictionary[this.m_paramNames[i]];
                }
            }
        }

        /// <summary>
        /// Walks the expression tree. A node whose Identifier equals its whole text is treated as a
        /// reference: it must name a parameter whose first line is at or before this one, and not a
        /// full matrix. Function names are checked on every node.
        /// </summary>
        private void RecursiveExpressionSyntaxCheck(Expression e, int index)
        {
            if (e.Identifier == e.ExpressionString)
            {
                if (this.m_paramNames.IndexOf(e.Identifier) == -1 ||
                    this.m_paramNames.IndexOf(e.Identifier) > index)
                {
                    throw new ParameterFileParseException(String.Format(Resources.ParamFileImplicitDeclaration, e.Identifier));
                }
                else
                {
                    if (this.m_paramVals[this.m_paramNames.IndexOf(e.Identifier)] == string.Empty)
                    {
                        throw new ParameterFileParseException(String.Format(Resources.ParamFileMatrixUsedAsVar, e.Identifier));
                    }
                }
            }

            int indexOfOpenHook = e.ExpressionString.IndexOf('(');
            if (indexOfOpenHook != -1)
            {
                if (Enum.GetNames(typeof(ModelParameterParser.DisallowedFunctionNames)).Contains(e.ExpressionString.Substring(0, indexOfOpenHook)))
                {
                    throw new ParameterFileParseException(String.Format(Resources.ParamFileDisAllowedFunction, e.ExpressionString.Substring(0, indexOfOpenHook)));
                }
            }

            foreach (Expression op in e.Operands)
            {
                this.RecursiveExpressionSyntaxCheck(op, index);
            }
        }

        /// <summary>
        /// The alias file uses the same reader and delimiter. Each name found as a first-column key
        /// is replaced by its second-column value in a single pass, so aliases do not chain, and a
        /// name repeated in the alias file makes Dictionary.Add throw.
        /// </summary>
        private void HandleAliasing()
        {
            if (!String.IsNullOrEmpty(this.AliasFile))
            {
                List<string> paramNamesAliasList;
                List<string> paramVals;
                try
                {
                    new ParameterTextFileParser(this.AliasFile, this.Delimiter).ExtractData(out paramNamesAliasList, out paramVals);
                }
                catch (ParameterFileParseException e)
                {
                    throw new ParameterFileParseException(String.Format(Resources.AliasFileError, e.Message), e);
                }

                Dictionary<string, string> paramAliasDictionary = new Dictionary<string, string>();
                for (int i = 0; i < paramNamesAliasList.Count; i++)
                {
                    paramAliasDictionary.Add(paramNamesAliasList[i], paramVals[i]);
                }

                for (int i = 0; i < this.m_paramNames.Count; i++)
                {
                    if (paramAliasDictionary.ContainsKey(this.m_paramNames[i]))
                    {
                        this.m_paramNames[i] = paramAliasDictionary[this.m_paramNames[i]];
                    }
                }
            }
        }

        /// <summary>
        /// Accepts a plain number, or a fraction with a number on each side of the first '/': "1/4"
        /// gives 0.25, while "/4", "1/" and "1/2/3" fail and leave val as NaN.
        /// </summary>
        private bool TryParseMatrixElement(string stringToParse, out double val)
        {
            bool success = Double.TryParse(stringToParse, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
            if (!success)
            {
                // accept a simple fraction such as 1/3
                int slashIndex = stringToParse.IndexOf('/');
                double numerator;
                double denominator;
                if (slashIndex != -1 && slashIndex != 0 && slashIndex != stringToParse.Length - 1 &&
                    Double.TryParse(stringToParse.Substring(0, slashIndex), NumberStyles.Float, CultureInfo.InvariantCulture, out numerator) &&
                    Double.TryParse(stringToParse.Substring(slashIndex + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out denominator))
                {
                    val = numerator / denominator;
                    success = true;
                }
            }
            if (!success)
            {
                val = double.NaN;
            }
            return success;
        }

        // for usage, ensure equation does not have any spaces
        private void ProcessMatrixElement(string temp, int index, ref List<double> data)
        {
            double d;
            if (this.TryParseMatrixElement(temp, out d))
            {
                data.Add(d);
            }
            else
            {
                // A non-number must name a parameter first seen on an earlier line. It is
                // evaluated through a temporary local named after the matrix and the element's
                // row-major position, so element 1 of M referring to k gives
                // "NIVSTEMPMATRIXVARIABLE_M_1 = k". NaN holds the slot until ParseFile writes the
                // VM result in.
                if (this.m_paramNames.Contains(temp) && this.m_paramNames.IndexOf(temp) < index)
                {
                    string exceptionMessage;
                    bool isValidExpression;
                    string tempExpName = TempMatrixVariablePrefix + this.m_paramNames[index] + "_" + data.Count;
                    this.m_exp.Add(new Expression(tempExpName + " = " + temp, out isValidExpression, out exceptionMessage));

                    // don't catch exceptions here because they're our own temporary variable names,
                    // and we should see them thrown out at any stage of testing
                    this.m_rts.Variables.LocalVariables.AddLocalVariable(
                        new LocalDeclaration(tempExpName, new DoubleValue(0)));
                    data.Add(Double.NaN);
                }
                else
                {
                    throw new ParameterFileParseException(String.Format(Resources.ParamFileInvalidMatrixElement, this.m_paramNames[index], temp));
                }
            }
        }
    }
}

/*
 * Holds fixed texts shared by the sequence API. The values here are used as stored text, so
 * changing one changes what is written to or looked up from files. There are node keys, two sets
 * of file format version parts and their mismatch warnings, and name parts for generated
 * variables. The version element and part names match the defaults that
 * XMLSerializerUtils.ReadVersion falls back to ("Major", "Minor", "Fix", "Build").
 */
namespace NationalInstruments.VeriStand.Internal
{
    /// <summary>
    /// Fixed keys and names: the localization keys of the nodes (their Uid), the file format
    /// version of real-time sequences, and the name parts of the variables that the CSV import
    /// generates (prefixes and suffixes that keep a channel's identifier a valid identifier).
    /// </summary>
    public static class ResXKeys
    {
        /// <summary>
        /// Localization keys of the node types; most values repeat the constant's own name.
        /// </summary>
        public const string Block = "Block";
        public const string Case = "Case";
        public const string Cases = "Cases";
        public const string ChannelReferenceDeclaration = "ChannelReferenceDeclaration";
        public const string ChannelReferences = "ChannelReferences";
        public const string CleanUp = "CleanUp";
        public const string CloseActiveVeriStandProject = "CloseActiveVeriStandProject";
        public const string CloseVeriStandWorkspace = "CloseVeriStandWorkspace";
        public const string Code = "Code";
        public const string CodeSection = "CodeSection";
        public const string Comment = "Comment";
        public const string CommandShell = "CommandShell";
        public const string ControlActiveVeriStandProject = "ControlActiveVeriStandProject";
        public const string DefaultCase = "DefaultCase";
        public const string DoWhileLoop = "DoWhileLoop";
        public const string Expression = "Expression";
        public const string FTPDownload = "FTPDownload";
        public const string FTPUpload = "FTPUpload";
        public const string ForEachLoop = "ForEachLoop";
        public const string ForLoop = "ForLoop";
        public const string GenerateError = "GenerateError";
        public const string Group = "Group";
        public const string IfElse = "IfElse";
        public const string LaunchNIVeriStand = "LaunchNIVeriStand";
        public const string LocalDeclaration = "LocalDeclaration";
        public const string LocalVariables = "LocalVariables";
        public const string LogChannelGroup = "LogChannelGroup";
        public const string MacroPlayer = "MacroPlayer";
        public const string Main = "Main";
        public const string MessageBox = "MessageBox";
        public const string MultiTask = "MultiTask";
        public const string OpenVeriStandProject = "OpenVeriStandProject";
        public const string OpenVeriStandWorkspace = "OpenVeriStandWorkspace";
        public const string OpenWorkspaceTool = "OpenWorkspaceTool";
        public const string ParameterDeclaration = "ParameterDeclaration";
        public const string Parameters = "Parameters";
        public const string RTSequence = "RTSequence";
        public const string RealTimeSequenceCall = "RealTimeSequenceCall";
        public const string RealTimeSequenceGroup = "RealTimeSequenceGroup";
        public const string Reference = "Reference";
        public const string References = "References";
        public const string ReturnDeclaration = "ReturnDeclaration";
        public const string SendWorkspaceToolMessage = "SendWorkspaceToolMessage";
        public const string Setup = "Setup";
        public const string StartLogging = "StartLogging";
        public const string Statement = "Statement";
        public const string StimulusProfile = "StimulusProfile";
        public const string StopLogging = "StopLogging";
        public const string StopTask = "StopTask";
        public const string Switch = "Switch";
        public const string Task = "Task";
        public const string UpdateModelParametersFromFile = "UpadeModelParameterFromFile";
        public const string Variables = "Variables";
        public const string WhileLoop = "WhileLoop";
        public const string Yield = "Yield";

        /// <summary>
        /// The parts of the current real-time sequence format version, which together read 1.0.0.0.
        /// They are kept as text, so they must be parsed before they can build an XMLVersionInfo.
        /// </summary>
        public const string RTSVersionMajor = "1";
        public const string RTSVersionMinor = "0";
        public const string RTSVersionFix = "0";
        public const string RTSVersionBuild = "0";
        /// <summary>
        /// The name of the version element in a sequence file. The part names below are the
        /// attribute or child names read for each of its four parts.
        /// </summary>
        public const string RTSVersionInternalName = "FileFormatVersion";
        public const string RTSVersionMajorInternalName = "Major";
        public const string RTSVersionMinorInternalName = "Minor";
        public const string RTSVersionFixInternalName = "Fix";
        public const string RTSVersionBuildInternalName = "Build";
        /// <summary>
        /// Placeholders follow the order SetWarnings documents: file version then current version,
        /// and path then schema problem.
        /// </summary>
        public const string RTSFileFormatVersionMismatchWarning = "The file format version {0} of the real-time sequence differs from the current version {1}.";
        public const string RTSSchemaMismatchWarning = "The real-time sequence file {0} does not match the sequence schema: {1}";
        /// <summary>
        /// Prefixes end in an underscore and suffixes start with one, so joining them with a
        /// channel identifier such as "Speed" gives "Check_Speed" or "Speed_Values".
        /// </summary>
        public const string RtsCheckTag = "Check_";
        public const string RtsCompleteTag = "_Complete";
        public const string RtsCurrentIndexTag = "_CurrentIndex";
        public const string RtsCurrentSequenceTimeTag = "_CurrentTime";
        public const string RtsExpectedValueArrayTag = "_ExpectedValues";
        public const string RtsFaultTag = "Fault_";
        public const string RtsFirstTimeStampOccuredTag = "_FirstTimestampOccurred";
        /// <summary>
        /// Without separators, this name and the Pass and StimulusFaultLoop names below are used
        /// whole rather than joined to an identifier.
        /// </summary>
        public const string RtsInitialSequenceTimeTag = "InitialSequenceTime";
        public const string RtsLastIndexTag = "_LastIndex";
        public const string RtsMaximumValueTag = "_Maximum";
        public const string RtsMinimumValueTag = "_Minimum";
        public const string RtsNegativeToleranceTag = "_NegativeTolerance";
        public const string RtsPassTag = "Pass";
        public const string RtsPositiveToleranceTag = "_PositiveTolerance";
        public const string RtsResultTag = "_Result";
        /// <summary>
        /// Expression text that calls seqtimeus, one of the keywords LexerPredict recognizes. The
        /// parentheses are part of the value.
        /// </summary>
        public const string RtsSeqtimeusFunctionCallTag = "seqtimeus()";
        public const string RtsStateArrayTag = "_States";
        public const string RtsStimulusFaultLoopTag = "StimulusFaultLoop";
        public const string RtsTaskTag = "_Task";
        public const string RtsTimestampArrayTag = "_Timestamps";
        public const string RtsValueArrayTag = "_Values";
        public const string RtsWithinToleranceTag = "_WithinTolerance";

        public const string SPVersionMajor = "1";
        public const string SPVersionMinor = "0";
        public const string SPVersionFix = "0";
        public const string SPVersionBuild = "0";
        public const string SPFileFormatVersionMismatchWarning = "The file format version {0} of the stimulus profile differs from the current version {1}.";
        public const string SPSchemaMismatchWarning = "The stimulus profile file {0} does not match the profile schema: {1}";
        /// <summary>
        /// Defaults for stimulus profile results: the folder name, a file name that contains a
        /// space, and the name of the unit under test.
        /// </summary>
        public const string SPDefaultResultsDirectory = "Results";
        public const string SPResultFile = "Test Results.xml";
        public const string SPDefaultUut = "Default UUT";
    }
}

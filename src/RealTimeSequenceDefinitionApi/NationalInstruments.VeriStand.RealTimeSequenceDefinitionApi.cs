/*
 * Declares the shared enums and the one interface used when compiling and running sequences. They
 * cover compilation event codes and kinds, error and argument-passing choices, channel size kinds,
 * execution state, a numbered instruction set and an expression operator set. Every type here is a
 * set of named constants except IGetChannelInfo, whose members answer questions about a channel
 * path. Where members carry explicit numbers, the integer is part of the member's meaning.
 * Inserting an implicitly numbered member shifts every later value in its run.
 */
namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Every member has an explicit value, so line order does not affect numbering. None is 0, the
    /// negative codes run without a gap from -1 to -89, and the last four are positive, from 2 to
    /// 5. No member has the value 1.
    /// </summary>
    public enum CompilationEventCode
    {
    None = 0,
    Generic = -1,
    DuplicateTaskName = -2,
    TaskDoesNotExist = -3,
    AliasDoesNotExist = -4,
    AliasMaskedByBuiltInFunction = -5,
    AmbiguousAlias = -6,
    ArrayParameterTypeMismatch = -7,
    ArrayPassedAsScalar = -8,
    IncompatibleParameterType = -9,
    NonLValuePassedByReference = -10,
    ReferenceParameterTypeMismatch = -11,
    ScalarPassedAsArray = -12,
    SequenceFileDoesNotExist = -13,
    WrongNumberOfArguments = -14,
    Recursion = -15,
    AssignmentToNonLValue = -16,
    IndexingScalar = -17,
    NonIntegerArrayIndex = -18,
    VariableUndeclared = -19,
    VariableRedeclared = -20,
    VoidUsedAsValue = -21,
    AmbiguousCall = -22,
    ConditionalExpressionTypeMismatch = -23,
    IncompatibleOperandType = -24,
    InvalidTestExpressionType = -25,
    NoMatchingSignature = -26,
    WrongNumberOfOperands = -27,
    ScalarArrayExpression = -28,
    NonIntegralIterationsExpression = -29,
    NonScalarCaseValue = -30,
    NonScalarSwitchExpression = -31,
    MismatchedCaseValueType = -32,
    VoidCaseValue = -33,
    VoidSwitchExpression = -34,
    InvalidExpression = -35,
    TopLevelSequenceFileDoesNotExist = -36,
    ReferencePathIsNotAbsolute = -37,
    ReferencePathHasInvalidCharacters = -38,
    WrongNumberOfParameterMappings = -39,
    InvalidChannelMapping = -40,
    VoidReturnUsedInEvaluation = -41,
    DuplicateLoggingConfigurationNames = -42,
    InvalidLoggingConfigurationName = -43,
    MacroFileNotFound = -44,
    ProjectFileNotFound = -45,
    ConfigurationNotDeployedErrorMessage = -46,
    DuplicateHeading = -47,
    EarlyExitException = -48,
    FTPFailed = -49,
    InvalidExpectedValueAt = -50,
    InvalidExpectedValueHeading = -51,
    InvalidFaultHeading = -52,
    InvalidFaultStateAt = -53,
    InvalidFaultValueAt = -54,
    InvalidFileType = -55,
    InvalidIdentifier = -56,
    InvalidStimulusValueAt = -57,
    InvalidTimestampAt = -58,
    InvalidURL = -59,
    MismatchedTokenException = -60,
    MissingData = -61,
    MissingTimestamp = -62,
    MissingTokenException = -63,
    NoActiveVeriStandProjectErrorMessage = -64,
    NoChannelData = -65,
    NoChannelHeading = -66,
    NoViableAltException = -67,
    TOKEN_EOF = -68,
    TOKEN_ID = -69,
    TOKEN_LPAREN = -70,
    UndefinedCommandShellCommand = -71,
    UnsupportedHeadingTag = -72,
    UnwantedTokenException = -73,
    InvalidMFilePath = -74,
    CommandShellWaitOnCompleteHasToBeTrue = -75,
    CommandShellWaitOnCompleteTimedOut = -76,
    InvalidCharacters = -77,
    TOKEN_RPAREN = -78,
    CommandShellCommandFailed = -79,
    EmptyFolderOrFilePath = -80,
    ModelParameterFileParseError = -81,
    NegativePreTriggerDuration = -82,
    NegativePostTriggerDuration = -83,
    TimestampSegmentWarning = -84,
    LocalDeclarationError = -85,
    InvalidFolderOrFilePath = -86,
    InvalidChannelReferenceMapping = -87,
    ChannelReferenceTypeMismatch = -88,
    SequenceFileParseError = -89,
    /// <summary>
    /// The next unused values are -90 and 6. Reusing one of 2 to 5 would give two names one
    /// integer, and Enum.ToString would then return only one of them.
    /// </summary>
    ImplicitCoercionOfArgument = 2,
    ReferencePassedByValue = 3,
    EmptyLoggingConfiguration = 4,
    WorkspaceToolNotFound = 5,
    }

    /// <summary>
    /// Implicitly numbered 0 to 2, so default(CompilationEventType) is Error.
    /// </summary>
    public enum CompilationEventType
    {
    Error,
    Warning,
    Message,
    }

    /// <summary>
    /// ContinueSequenceExecution is 0, so it is the value of an unset ErrorAction field.
    /// </summary>
    public enum ErrorAction
    {
    ContinueSequenceExecution,
    StopSequence,
    AbortSequence,
    }

    /// <summary>
    /// ByValue is 0 and therefore the default.
    /// </summary>
    public enum EvaluationMethod
    {
    ByValue,
    ByReference,
    }

    /// <summary>
    /// Every member is keyed by a channel path string. IsChannelOfType also takes a ChannelSizeType
    /// to test for Scalar or Vector.
    /// </summary>
    public interface IGetChannelInfo
    {

    bool DoesChannelExist(string channelPath);
    bool IsChannelFaultable(string channelPath);
    int GetChannelDataIndex(string channelPath);
    int GetChannelFaultIndex(string channelPath);
    bool IsChannelWritable(string channelPath);
    bool IsChannelOfType(string channelPath, ChannelSizeType type);
    int GetVectorChannelSize(string channelPath);
    }

    /// <summary>
    /// Overwrite is 0 and so is the default when unset.
    /// </summary>
    public enum OverwriteExistingFileBehavior
    {
    Overwrite,
    Skip,
    Unique,
    }

    public enum ChannelSizeType
    {
    Scalar,
    Vector,
    }

    internal enum ExecutionFocus
    {
        NotActive,
        Active,
        Waiting,
    }

    internal enum ExecutionMapNodeType
    {
        Task = 0,
        SequenceCall
    }

    internal enum ExecutionStatus
    {
        Stopped,
        Running,
        Aborting,
    }

    /// <summary>
    /// Backed by uint, so no code is negative. An explicit value starts each group (16, 23, 28, 32,
    /// 34, 48, 64, 67, 80, 96, 128, 160, 176, 192, 208), and each following member takes the
    /// previous value plus one. noop alone is 0.
    /// </summary>
    internal enum OpCode : uint
    {
        noop,

        /// <summary>
        /// branch through pushds are 16 to 22, so fork at 23 follows with no gap.
        /// </summary>
        branch = 16,
        branchif,
        branchifnot,
        call,
        ret,
        cleanup,
        pushds,

        fork = 23,
        yield,
        endtask,
        stoptask,
        waittask,

        /// <summary>
        /// The assign group is 28 to 31, just below fault at 32, so one more member here would also
        /// be 32.
        /// </summary>
        assign = 28,
        argassign,
        retassign,
        defassign,

        fault = 32,
        clearfault,

        /// <summary>
        /// fail is 34 and getfail 35, and the five after it reach clearerror at 40, below abstime
        /// at 48.
        /// </summary>
        fail = 34,
        getfail,

        seterror,
        stopsequence,
        abortsequence,
        geterror,
        clearerror,

        abstime = 48,
        seqtime,
        iteration,
        deltat,
        tickcountms,
        tickcountus,
        seqtimeus,
        deltatus,

        /// <summary>
        /// replaypt, resetrepf and logpt are 64 to 66, so tickmdl's explicit 67 is contiguous.
        /// </summary>
        replaypt = 64,
        resetrepf,
        logpt,

        tickmdl = 67,

        convert = 80,

        /// <summary>
        /// arrayidx at 96 through rightshift at 120 are 25 codes in line order, and inserting one
        /// shifts every later code here.
        /// </summary>
        arrayidx = 96,
        inc,
        dec,
        logicnot,
        bitnot,
        negate,
        pow,
        mul,
        div,
        mod,
        add,
        sub,
        lt,
        gt,
        lte,
        gte,
        eq,
        neq,
        bitand,
        bitxor,
        bitor,
        logicand,
        logicor,
        leftshift,
        rightshift,

        /// <summary>
        /// abs at 128 through ythroot at 153.
        /// </summary>
        abs = 128,
        arraysize,
        ceil,
        fix,
        floor,
        hypot,
        isnan,
        recip,
        round,
        sign,
        sqrt,
        rand,
        max,
        min,
        rem,
        quotient,
        exp,
        expm1,
        ln,
        ln1p,
        log10,
        log2,
        log,
        pow10,
        pow2,
        ythroot,

        /// <summary>
        /// sin at 160 through atan2 at 172, then the hyperbolic group from sinh at 176 to acoth at
        /// 187.
        /// </summary>
        sin = 160,
        cos,
        tan,
        csc,
        sec,
        cot,
        asin,
        acos,
        atan,
        acsc,
        asec,
        acot,
        atan2,

        sinh = 176,
        cosh,
        tanh,
        csch,
        sech,
        coth,
        asinh,
        acosh,
        atanh,
        acsch,
        asech,
        acoth,

        /// <summary>
        /// add_dbl at 192 to dec_dbl at 197, then add_i32 at 208 to dec_i32 at 213, the highest
        /// value.
        /// </summary>
        add_dbl = 192,
        sub_dbl,
        mul_dbl,
        div_dbl,
        inc_dbl,
        dec_dbl,

        add_i32 = 208,
        sub_i32,
        mul_i32,
        div_i32,
        inc_i32,
        dec_i32
    }

    /// <summary>
    /// No explicit values, so members number in line order from None at 0. Operator.abs is 44 while
    /// OpCode.abs is 128, so casting one enum to the other does not pair equal names.
    /// </summary>
    internal enum Operator
    {
        None,
        Literal,
        Identifier,
        SubsequenceCall,
        PostIncrement,
        PostDecrement,
        PreIncrement,
        PreDecrement,
        ArrayIndex,
        Negate,
        BitwiseNot,
        LogicalNot,
        Exponent,
        Multiply,
        Divide,
        Modulo,
        Add,
        Subtract,
        LeftShift,
        RightShift,
        GreaterOrEqual,
        LessOrEqual,
        Greater,
        Less,
        Inequality,
        Equality,
        BitwiseAnd,
        BitwiseXOr,
        BitwiseOr,
        LogicalAnd,
        LogicalOr,
        Conditional,
        Assign,
        PowerAssign,
        MultiplyAssign,
        DivideAssign,
        ModuloAssign,
        AddAssign,
        SubtractAssign,
        LeftShiftAssign,
        RightShiftAssign,
        ANDAssign,
        ORAssign,
        XORAssign,

        /// <summary>
        /// The lowercase members run alphabetically from abs at 44 to ythroot at 108.
        /// </summary>
        abs,
        abstime,
        acos,
        acosh,
        acot,
        acoth,
        acsc,
        acsch,
        arraysize,
        asec,
        asech,
        asin,
        asinh,
        atan,
        atan2,
        atanh,
        ceil,
        clearfault,
        clearlasterror,
        cos,
        cosh,
        cot,
        coth,
        csc,
        csch,
        deltat,
        deltatus,
        exp,
        expm1,
        fault,
        fix,
        floor,
        getlasterror,
        hypot,
        isnan,
        iteration,
        ln,
        ln1p,
        log,
        log10,
        log2,
        max,
        min,
        mod,
        pow,
        pow10,
        pow2,
        quotient,
        rand,
        recip,
        rem,
        round,
        sec,
        sech,
        seqtime,
        seqtimeus,
        sign,
        sin,
        sinh,
        sqrt,
        tan,
        tanh,
        tickcountms,
        tickcountus,
        ythroot,
    }
}

/*
 * Turns the outcome of an operation into a uint code with a message and details, and carries the
 * same code through exceptions. A negative ErrorCode is stored as its uint bit pattern, so IsError
 * casts the code back to int to test its sign. Error(Exception) copies the code out of a
 * VeriStandException and uses GenericError for any other exception. The | operator merges two
 * outcomes, so a chain of calls keeps its most severe result.
 */
using System;
using System.Runtime.Serialization;

namespace NationalInstruments.VeriStand
{
    /// <summary>
    /// Error codes. Errors are negative; positive codes are warnings.
    /// </summary>
    public enum ErrorCode
    {
        NoError = 0,
        GenericError = -307600,
        RTSeqVersionInvalid = -307601,
        VeristandLaterVersionLoadError = -307602,
        NoActiveVeriStandProject = -307603,
        IfNoActiveProjectOpenWorkspaceFailed = -307604,
        ConfigurationNotDeployedError = -307654,
    }

    /// <summary>
    /// The outcome of an operation: a code (negative for an error, carried as uint), a message
    /// and details. It reads as true when it is an error.
    /// </summary>
    [Serializable]
    public class Error
    {
        /// <summary>
        /// Code 0 is neither negative nor a warning, so this shared instance reads as false and
        /// loses to any warning or error under |.
        /// </summary>
        public static readonly Error NoError = new Error(0u, string.Empty);

        public Error(uint code, string message) : this(code, string.Empty, message) { }

        public Error(uint code, string details, string message)
        {
            Code = code;
            // A null details or message is stored as empty text, so ToString and callers never see
            // null.
            Details = details ?? string.Empty;
            Message = message ?? string.Empty;
        }

        public Error(ErrorCode code, string message) : this((uint)code, message) { }

        public Error(ErrorCode code, string details, string message) : this((uint)code, details, message) { }

        /// <summary>
        /// The unchecked cast is needed because GenericError is a negative constant, and converting
        /// it to uint would not compile otherwise; -307600 becomes 4294659696.
        /// </summary>
        public Error(Exception exception)
            : this(exception is VeriStandException ? ((VeriStandException)exception).Code : unchecked((uint)ErrorCode.GenericError),
                   string.Empty, exception.Message) { }

        public uint Code { get; private set; }

        public string Message { get; private set; }

        public string Details { get; private set; }

        /// <summary>
        /// The code is read back as signed, e.g. 4294659696 becomes -307600, so it is an error;
        /// positive warning codes and 0 are not.
        /// </summary>
        public bool IsError { get { return (int)Code < 0; } }

        public static implicit operator bool(Error error)
        {
            // A null Error reads as false, so `if (result)` is true only for a real error.
            return error != null && error.IsError;
        }

        /// <summary>
        /// Keeps the first error; without one, the first warning; else no error.
        /// </summary>
        public static Error operator |(Error first, Error second)
        {
            if (first == null) return second;
            // With first a warning (5) and second an error, neither test holds, so second wins.
            // With two warnings, first is kept. With first NoError (0), second is returned
            // whatever it is.
            if (second == null || first.IsError || (first.Code != 0 && !second.IsError)) return first;
            return second;
        }

        public override string ToString()
        {
            // The code is printed signed, giving "-307600: message", with " (details)" added only
            // when details exist.
            return string.IsNullOrEmpty(Details) ? string.Format("{0}: {1}", (int)Code, Message)
                                                 : string.Format("{0}: {1} ({2})", (int)Code, Message, Details);
        }
    }

    [Serializable]
    public class VeriStandException : Exception
    {
        /// <summary>
        /// The default message shows the code in its signed form, as Error.ToString does.
        /// </summary>
        public VeriStandException(uint errorCode) : base("Error " + (int)errorCode)
        {
            Code = errorCode;
        }

        public VeriStandException(ErrorCode errorCode, string message) : base(message)
        {
            Code = (uint)errorCode;
        }

        public VeriStandException(string message) : this(ErrorCode.GenericError, message) { }

        protected VeriStandException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // This must read the same "Code" key that GetObjectData writes, or the code is lost
            // when the exception crosses a serialization boundary.
            Code = info.GetUInt32("Code");
        }

        public uint Code { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Code", Code);
        }
    }
}

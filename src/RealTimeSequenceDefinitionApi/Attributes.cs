using System;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Specifies that modifications to the property to which the attribute applies must
    /// be specified through the OPV file. This enables the Sequence Manager to reflect
    /// the property modification in the revision control system.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    sealed class OPVValueChangeAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the OPVValueChange class.
        /// </summary>
        internal OPVValueChangeAttribute() { }
    }

    /// <summary>
    /// Specifies that the default save directory should be the associated
    /// directory unless a more specific directory has been used before.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DirectoryPathAttribute : Attribute
    {
        private string directoryPath;

        /// <summary>
        /// Initializes a new instance of the DirectoryPathAttribute class.
        /// </summary>
        /// <param name="directoryPath">The directory where a file should be saved/opened.</param>
        public DirectoryPathAttribute(string directoryPath)
        {
            this.directoryPath = directoryPath;
        }

        /// <summary>
        /// Gets the path of the specified directory.
        /// </summary>
        public string DirectoryPath
        {
            get
            {
                return this.directoryPath;
            }
        }
    }

    /// <summary>
    /// Specifies whether the attributed property is internal.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class IsInternal : Attribute
    {
        readonly bool isInternal;

        /// <summary>
        /// The constructor is internal, so only this assembly can apply the attribute, although
        /// readers anywhere can query Value.
        /// </summary>
        internal IsInternal(bool flag)
        {
            this.isInternal = flag;
        }

        /// <summary>
        /// Gets a Boolean value that indicates whether the attributed property is internal.
        /// </summary>
        public bool Value
        {
            get { return this.isInternal; }
        }
    }

    /// <summary>
    /// Specifies that the property must be displayed as a path string instead of using
    /// the absolute path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PathStringAttribute : Attribute
    {
        private string fileTypeName;
        private string dotFileExtension;
        private bool isSaveDialogRequested;

        /// <summary>
        /// Initializes a new instance of the PathStringAttribute class.
        /// </summary>
        /// <param name="fileTypeName">The name of the file type.</param>
        /// <param name="dotFileExtension">The dot extension of the file.</param>
        /// <param name="saveDialogRequired">The value that indicates whether a save dialog box is required.</param>
        public PathStringAttribute(string fileTypeName, string dotFileExtension, bool saveDialogRequired)
        {
            this.fileTypeName = fileTypeName;
            this.dotFileExtension = dotFileExtension;
            this.isSaveDialogRequested = saveDialogRequired;
        }

        /// <summary>
        /// Initializes a new instance of the PathStringAttribute class.
        /// </summary>
        /// <param name="fileTypeName">The name of the file type.</param>
        /// <param name="dotFileExtension">The dot extension of the file.</param>
        public PathStringAttribute(string fileTypeName, string dotFileExtension) : this(fileTypeName, dotFileExtension, false)
        {
        }

        /// <summary>
        /// Gets a Boolean value that indicates whether a save file dialog is required.
        /// </summary>
        public bool IsSaveDialogRequested
        {
            get
            {
                return this.isSaveDialogRequested;
            }
        }

        /// <summary>
        /// Gets the dot extension of the file.
        /// </summary>
        public string DotFileExtension
        {
            get
            {
                return this.dotFileExtension;
            }
        }

        /// <summary>
        /// Gets the name of the file type.
        /// </summary>
        public string FileTypeName
        {
            get
            {
                return this.fileTypeName;
            }
        }
    }

    /// <summary>
    /// This carries both the enum code and its integer form, so consumers can read either without
    /// casting.
    /// </summary>
    struct CompilationErrorData
    {
        internal string Message;
        internal string Details;
        internal int CompilationEventCodeInt;
        internal CompilationEventType CompilationEventType;
        internal CompilationEventCode CompilationEventCode;

        public CompilationErrorData(string errorMessage, string errorDetails, CompilationEventType errorType, CompilationEventCode errorCode)
        {
            Message = errorMessage;
            Details = errorDetails;
            // This is captured once at construction, and it stays in sync only because both fields
            // are set together here.
            CompilationEventCodeInt = (int)errorCode;
            this.CompilationEventType = errorType;
            this.CompilationEventCode = errorCode;
        }
    }
}

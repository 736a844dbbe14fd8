using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.IO;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents an artificial base class for nodes serialized to files, which coalesces several
    /// API-internal functions.
    /// </summary>
    [Serializable]
    public abstract class RootNode : BaseNode
    {
        /// <summary>
        /// These fields are not serialized through the file path properties, which are XmlIgnore
        /// and read-only; SetFilePath is how the path is set.
        /// </summary>
        XMLVersionInfo fileFormatVersion;
        XMLVersionInfo version;
        string filePath;
        string filename;

        /// <summary>
        /// Creates a copy of a root node with the same properties as the given root node.
        /// </summary>
        /// <param name="node">The root node to copy.</param>
        protected RootNode(RootNode node)
            : base(node)
        {
            FileFormatVersion = node.FileFormatVersion;
            Version = node.Version;
            this.filename = node.FileName;
            this.filePath = node.FilePath;
        }

        /// <summary>
        /// Initializes a new instance of the RootNode class.
        /// </summary>
        protected RootNode() : base()
        {
            FileFormatVersion = new XMLVersionInfo();
            Version = new XMLVersionInfo();
            this.filename = string.Empty;
            this.filePath = string.Empty;
        }
  
        /// <summary>
        /// Gets or sets the file format version of the sequence definition.
        /// </summary>
        public XMLVersionInfo FileFormatVersion
        {
            get
            {
                return fileFormatVersion;
            }
            set
            {
                if (fileFormatVersion != value)
                {
                    fileFormatVersion = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FileFormatVersion"));
                }
            }
        }
  
        /// <summary>
        /// Gets or sets the version of the file, which typically represents the
        /// content of the file.
        /// </summary>
        public XMLVersionInfo Version
        {
            get
            {
                return version;
            }
            set
            {
                if (version != value)
                {
                    version = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Version"));
                }
            }
        }

        /// <summary>
        /// Gets the path of the loaded sequence definition as an absolute path.
        /// </summary>
        [XmlIgnore]
        [DefaultValue("")]
        public string FilePath
        {
            get
            {
                return filePath;
            }
        }

        /// <summary>
        /// Gets the name of the sequence file (excluding extension) currently loaded.
        /// </summary>
        [XmlIgnore]
        [DefaultValue("")]
        public string FileName
        {
            get
            {
                return filename;
            }
        }

        internal void SetFilePath(string newFilePath)
        {
            if (newFilePath == null)
                throw new ArgumentNullException("newFilePath");
            // The null check comes first so null gives ArgumentNullException rather than
            // ArgumentException.
            if (string.IsNullOrEmpty(newFilePath))
                throw new ArgumentException("Path cannot be empty", "newFilePath");
            string fullPath;
            // A path that cannot be resolved throws rather than storing a relative path.
            if (!DirectoryUtilities.TryGetFullPath(newFilePath, null, out fullPath))
                throw new ArgumentException("Path could not be resolved", "newFilePath");
            if (this.filePath != fullPath)
            {
                this.filePath = fullPath;
                OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FilePath"));
                // FileName only changes when the path changes. Example: "C:\seq\a.nivsseq" gives
                // "a".
                SetFileName(Path.GetFileNameWithoutExtension(fullPath));
            }
        }

        void SetFileName(string newFileName)
        {
            if (this.filename != newFileName)
            {
                this.filename = newFileName;
                OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FileName"));
            }
        }
    }
}

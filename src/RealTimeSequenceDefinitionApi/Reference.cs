using System;
using System.Globalization;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using System.IO;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents a reference in a sequence file.
    /// </summary>
    public class Reference : BaseNode, System.IEquatable<Reference>
    {
        private string path;
        private string alias;

        /// <summary>
        /// Initializes a new instance of the <see cref="Reference"/>
        /// class.
        /// </summary>
        public Reference()
        {
            // The defaults must pass their own setters: the alias must be a valid identifier and
            // the path must be non-empty.
            Alias = "Alias";
            Path = @"C:\path.nivsseq";
            Uid = ResXKeys.Reference;
        }

        /// <summary>
        /// Creates a copy of a reference node with the same properties as the given reference node.
        /// </summary>
        /// <param name="node">The reference node to copy.</param>
        public Reference(Reference node)
            : base(node)
        {
            Alias = node.Alias;
            Path = node.Path;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Reference"/>
        /// class in which a reference to a sequence at the specified path is
        /// given the specified alias.
        /// </summary>
        /// <param name="alias">The alias to assign to this reference.</param> 
        /// <param name="path">The path to the sequence file referenced.</param>
        public Reference(string alias, string path)
            : this()
        {
            Alias = alias;
            Path = path;
        }

        /// <summary>
        /// Gets or sets the path, expressed as an absolute path, to the sequence 
        /// file.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// The property was set explicitly to null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The property was set explicitly to empty string.
        /// </exception>
        [PropertyUIDisplay("Path")]
        [PathString("Real-Time Sequence File", "*.nivsseq;*.csv")]
        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                if (value.Length == 0)
                    throw new ArgumentException("Path cannot be empty", "value");
                // Setting an equal path raises no change event.
                if (path != value)
                {
                    path = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Path"));
                }
            }
        }
        /// <summary>
        /// Gets or sets the alias to use for this reference.
        /// </summary>
        /// <exception cref="ArgumentException">
        ///  The <paramref name="value"/> is not a valid identifier.
        /// </exception>
        [PropertyUIDisplay("Alias")]
        public string Alias
        {
            get
            {
                return alias;
            }
            set
            {
                // Null and invalid names are both rejected by the identifier check before any
                // comparison.
                if (!Utilities.IsValidIdentifier(value))
                    throw new ArgumentException(string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.InvalidIdentifier, value),
                        "value");
                if (alias != value)
                {
                    alias = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Alias"));
                }
            }
        }

        internal override void OnSerializing()
        {
            // Before saving, the path is rewritten relative to the sequence file's folder or the
            // executable startup folder; OnSerialized turns it back into a full path.
            path = DirectoryUtilities.GetSymbolicPath(path, Root == null ? string.Empty : System.IO.Path.GetDirectoryName(Root.FilePath), SpecialDirectories.ExecutableStartupPath);
            base.OnSerializing();
        }

        internal override void OnSerialized()
        {
            // The property setter is bypassed here, so no change event is raised and the
            // empty-path check is skipped.
            DirectoryUtilities.TryGetFullPath(path, Root == null ? string.Empty : System.IO.Path.GetDirectoryName(Root.FilePath), out path);
            base.OnSerialized();
        }

        internal override void OnDeserialized()
        {
            DirectoryUtilities.TryGetFullPath(path, Root == null ? string.Empty : System.IO.Path.GetDirectoryName(Root.FilePath), out path);
            base.OnDeserialized();
        }

        /// <summary>
        /// Always true, so a reference node is protected from removal.
        /// </summary>
        internal override bool CheckRemoveProtection(int Index)
        {
            return true;
        }

        internal override bool IsChildTypeInsertableAt(int index, System.Type type)
        {
            return false;
        }
        
        /// <summary>
        /// Indicates whether the specified Reference instance has the same value
        /// as the current instance.
        /// </summary>
        /// <param name="other">The other Reference instance to compare.</param>  
        /// <returns><c>true</c> if the specified Reference instance has the
        /// same value as the current instance; otherwise, <c>false</c>.</returns>
        public bool Equals(Reference other)
        {
            if (other == null)
                return false;
            // Comparison is ordinal and case-sensitive, and a null Alias or Path throws.
            return Alias.Equals(other.Alias) && Path.Equals(other.Path);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A hash code for the current Reference instance.</returns>
        public override int GetHashCode()
        {
            return new { Alias, Path }.GetHashCode();
        }

        /// <summary>
        /// Indicates whether the specified Object is equal to the current
        /// instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns><c>true</c> if the specified Object is equal to the current
        /// instance; otherwise, <c>false</c></returns>
        public override bool Equals(object obj)
        {
            Reference o = obj as Reference;
            if (o == null)
                return false;
            return Equals(o);
        }
    }

}

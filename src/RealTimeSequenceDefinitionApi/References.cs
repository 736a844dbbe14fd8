using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NationalInstruments.VeriStand.Internal;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents a collection of references in a sequence file.
    /// </summary>
    public class References : BaseNode, System.IEquatable<References>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="References"/>
        /// class.
        /// </summary>
        public References() : base()
        {
            Uid = ResXKeys.References;
        }

        /// <summary>
        /// Creates a copy of a collection of references with the same properties as the specified collection of references.
        /// </summary>
        /// <param name="node">The collection of references node to copy.</param>
        public References(References node)
            : base(node)
        {
        }

        /// <summary>
        /// Gets or sets the array of references to sequence files.
        /// </summary>
        [XmlElement(ElementName = "Reference")]
        public Reference[] ReferenceList
        {
            get
            {
                var list = new List<Reference>();
                foreach (Reference reference in GetChildren())
                    list.Add(reference);
                return list.ToArray();
            }

            set
            {
                ClearChildren();
                if (value != null)
                    foreach (var reference in value)
                        AppendChild(reference);
            }
        }
        /// <summary>
        /// Appends a reference node to this collection.
        /// </summary>
        /// <param name="reference">The reference node to add.</param>
        public void AddReference(Reference reference)
        {
            AppendChild(reference);
        }

        internal override bool CheckRemoveProtection(int Index)
        {
            return false;
        }

        internal override bool IsChildTypeInsertableAt(int index, System.Type type)
        {
            return type == typeof(Reference) && 0 <= index && index <= Children.Count;
        }

        internal Dictionary<string, List<string>> GetAliasMappings()
        {
            return GetAliasMappings(null);
        }

        internal Dictionary<string, List<string>> GetAliasMappings(Compiler compiler)
        {
            Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
            foreach (Reference reference in this.ReferenceList)
            {
                try
                {
                    // A relative path or one with invalid characters is reported and skipped, so
                    // it never appears in the map.
                    if (!Path.IsPathRooted(reference.Path))
                    {
                        if (compiler != null)
                            compiler.ReportEvent(CompilationEvent.ReferencePathIsNotAbsolute(reference));
                        continue;
                    }
                }
                catch
                {
                    if (compiler != null)
                        compiler.ReportEvent(CompilationEvent.ReferencePathHasInvalidCharacters(reference));
                    continue;
                }

                // A file that is missing on disk is still accepted if it was preloaded. Without a
                // compiler, missing files are never reported and are added to the map.
                if (!File.Exists(reference.Path) && compiler != null && !compiler.PreLoadedSequences.ContainsKey(reference.Path))
                {
                    if (compiler != null)
                        compiler.ReportEvent(CompilationEvent.SequenceFileDoesNotExist(reference, reference.Path));
                }
                else
                {
                    // One alias can map to several paths; duplicates are kept so that conflicts
                    // can be found later.
                    if (!dict.ContainsKey(reference.Alias))
                        dict.Add(reference.Alias, new List<string>());
                    dict[reference.Alias].Add(reference.Path);
                }
            }
            return dict;
        }

        /// <summary>
        /// Indicates whether the specified References instance has 
        /// the same value as the current instance.
        /// </summary>
        /// <param name="other">The other References instance to compare.</param>
        /// <returns><c>true</c> if the specified References instance has 
        /// the same value as the current instance; otherwise, <c>false</c>.</returns>
        public bool Equals(References other)
        {
            if (other == null)
                return false;
            return ReferenceList.SequenceEqual(other.ReferenceList);
        }

        /// <summary>
        /// Returns the hash code for the current instance.
        /// </summary>
        /// <returns>A hashcode for the current instance.</returns>
        public override int GetHashCode()
        {
            int hashCode = 0;
            foreach (var child in ReferenceList)
                hashCode ^= new { child }.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Indicates whether the specified Object is equal to the current instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns><c>true</c> if the specified Object is equal to the current
        /// instance; otherwise, <c>false</c></returns>
        public override bool Equals(object obj)
        {
            References o = obj as References;
            if (o == null)
                return false;
            return Equals(o);
        }
    }
}

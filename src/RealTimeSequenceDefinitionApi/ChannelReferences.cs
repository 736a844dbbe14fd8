using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents a collection of channel reference declarations
    /// </summary>
    public class ChannelReferences : BaseNode, IEquatable<ChannelReferences>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelReferences"/> class
        /// </summary>
        public ChannelReferences() : base()
        {
            Uid = ResXKeys.ChannelReferences;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelReferences"/> class
        /// </summary>
        /// <param name="node"><see cref="ChannelReferences"/> instance to use as a duplication source</param>
        public ChannelReferences(ChannelReferences node) : base(node) { }


        /// <summary>
        /// Gets or sets the Channel Reference declarations.
        /// </summary>
        /// <value>The Channel Reference declarations.</value>
        [XmlElement(ElementName="ChannelReferenceDeclaration")]
        public ChannelReferenceDeclaration[] Channels
        {
            get
            {
                List<ChannelReferenceDeclaration> nodes = new List<ChannelReferenceDeclaration>();
                foreach (BaseNode node in GetChildren())
                {
                    // The cast assumes every child is a ChannelReferenceDeclaration.
                    // IsChildTypeInsertableAt keeps other types out of this node.
                    nodes.Add((ChannelReferenceDeclaration)node);
                }
                return nodes.ToArray();
            }
            set
            {
                // Assigning the array replaces every child. A null array leaves the collection
                // empty, which lets XML deserialization of a missing element work.
                this.ClearChildren();
                if (value != null)
                {
                    foreach (ChannelReferenceDeclaration node in value)
                    {
                        this.AppendChild(node);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the channel reference
        /// </summary>
        /// <param name="channelRef">The channel reference.</param>
        public void AddChannelReference(ChannelReferenceDeclaration channelRef)
        {
            this.AppendChild(channelRef);
        }

        public void ClearChannelReferences()
        {
            this.ClearChildren();
        }

        #region IEquatable<ChannelReferences> Members

        /// <summary>
        /// Determines whether the specified <see cref="ChannelReferences"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="ChannelReferences"/> to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="ChannelReferences"/> is equal to this instance; 
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(ChannelReferences other)
        {
            if (other == null) { return false; }
            // The comparison is ordered, so the same declarations in a different order are not
            // equal.
            return Channels.SequenceEqual(other.Channels);
        }

        #endregion

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            int hash = 0;
            // XOR ignores order, which matches the ordered Equals only loosely. Two equal
            // collections still always produce the same hash.
            foreach (ChannelReferenceDeclaration channelReference in Channels)
            {
                hash ^= new { channelReference }.GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>. 
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            ChannelReferences other = obj as ChannelReferences;
            if (other == null) { return false; }
            return this.Equals(other);
        }

        /// <summary>
        /// Allocates data for the current node; any supporting nodes must be allocated in this method
        /// </summary>
        /// <param name="compiler">Reference to the <see cref="Compiler"/> instance that is used to construct the set of variables
        /// available at run-time</param>
        internal override void AllocateData(Compiler compiler)
        {
            // Every declaration is allocated before any compilation, so all channel variables
            // exist before instructions refer to them.
            foreach (ChannelReferenceDeclaration channelReferenceDeclaration in Channels)
            {
                channelReferenceDeclaration.AllocateData(compiler);
            }
        }

        /// <summary>
        /// Generates the set of instructions required to represent the current node.
        /// If the instructions may be modified by children they are pushed such that the current programElement context
        /// is used.  Likewise, once the child instructions are complete the programElement must be popped.
        /// </summary>
        /// <param name="compiler">Reference to the <see cref="Compiler"/> instance that is used to construct the set of instructions
        /// executed at run-time</param>
        internal override void Compile(Compiler compiler)
        {
            compiler.PushChild(Index);

            foreach (ChannelReferenceDeclaration channelReferenceDeclaration in Channels)
            {
                channelReferenceDeclaration.Compile(compiler);
            }

            compiler.PopChild();
        }

        internal override bool CheckRemoveProtection(int index)
        {
            // Children of this collection are never removal-protected, unlike declarations and
            // loops.
            return false;
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            // Only channel reference declarations are accepted. The index may equal Count so that
            // appending is allowed.
            return (type == typeof(ChannelReferenceDeclaration)) && index >= 0 && index <= Children.Count;
        }
    }
}

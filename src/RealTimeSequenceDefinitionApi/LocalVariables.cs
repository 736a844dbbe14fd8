using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents a collection of local variable declarations within a
    /// sequence.
    /// </summary>
    public class LocalVariables : BaseNode, System.IEquatable<LocalVariables>
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalVariables"/>
        /// class.
        /// </summary>
        public LocalVariables()
        {
            Uid = ResXKeys.LocalVariables;
        }

        /// <summary>
        /// Creates a copy of a LocalVariables node with the same properties as the given LocalVariables node.
        /// </summary>
        /// <param name="node">The LocalVariables node to copy.</param>
        public LocalVariables(LocalVariables node)
            : base(node)
        {
        }

        /// <summary>
        /// Gets or sets the local variable declarations.
        /// </summary>
        [XmlElement(ElementName = "LocalDeclaration")]
        public LocalDeclaration[] Variables
        {
            get
            {
                var variables = new List<LocalDeclaration>();
                // The cast throws if a child is not a LocalDeclaration.
                foreach (LocalDeclaration variable in GetChildren())
                    variables.Add(variable);
                return variables.ToArray();
            }

            set
            {
                // Setting null leaves the collection empty rather than failing.
                ClearChildren();
                if (value != null)
                    foreach (var variable in value)
                        AppendChild(variable);
            }
        }

        /// <summary>
        /// Appends a local variable declaration to this collection.
        /// </summary>
        /// <param name="localVariable">The local variable declaration to add.</param>
        public void AddLocalVariable(LocalDeclaration localVariable)
        {
            AppendChild(localVariable);
        }

        /// <summary>
        /// Clears all local variables from this collection.
        /// </summary>
        public void ClearLocalVariables()
        {
            ClearChildren();
        }

        internal override void AllocateData(Compiler compiler)
        {
            foreach (var variable in Variables)
                variable.AllocateData(compiler);
        }

        internal override void Compile(Compiler compiler)
        {
            compiler.PushChild(Index);
            foreach (var variable in Variables)
                variable.Compile(compiler);
            compiler.PopChild();
        }

        /// <summary>
        /// Always false, so no child here is protected from removal.
        /// </summary>
        internal override bool CheckRemoveProtection(int Index)
        {
            return false;
        }

        internal override bool IsChildTypeInsertableAt(int index, System.Type type)
        {
            // Only LocalDeclaration children may be inserted, at any index from 0 to the current
            // count inclusive.
            return type == typeof(LocalDeclaration) && 0 <= index && index <= Children.Count;
        }

        /// <summary>
        /// Indicates whether the specified LocalVariables instance has 
        /// the same value as the current instance.
        /// </summary>
        /// <param name="other">The other LocalVariables instance to compare.</param> 
        /// <returns><c>true</c> if the specified LocalVariables instance has the 
        /// same value as the current instance; otherwise, <c>false</c>.</returns>
        public bool Equals(LocalVariables other)
        {
            if (other == null)
                return false;
            // Equality depends on order; the same variables in a different order are not equal.
            return Variables.SequenceEqual(other.Variables);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A hash code for the current LocalVariables instance.</returns>
        public override int GetHashCode()
        {
            // The XOR of the children's hashes ignores order, which still matches the
            // order-sensitive Equals since equal lists give equal hashes.
            int hashCode = 0;
            foreach (var variable in Variables)
                hashCode ^= new { variable }.GetHashCode();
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
            LocalVariables o = obj as LocalVariables;
            if (o == null)
                return false;
            return Equals(o);
        }
    }
}

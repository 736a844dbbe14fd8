using System;
using System.ComponentModel;
using System.Xml.Serialization;
using NationalInstruments.VeriStand.Data;
using System.Globalization;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents a node that declares an identifier with a default value.
    /// Typically used to declare default parameter and local values.
    /// </summary>
    public abstract class AbstractDeclaration : BaseNode, IEquatable<AbstractDeclaration>
    {
        /// <summary>
        /// Represents the default identifier that is given to declared identifiers automatically
        /// </summary>
        private const string defaultIdentifier = "Variable";

        /// <summary>
        /// Backs the public <see cref="Identifier"/> property, initialized to assign a default value
        /// of <see cref="defaultIdentifier"/>
        /// </summary>
        private string identifier;

        /// <summary>
        /// Backs the public <see cref="DefaultValue"/> property, initialized to assign a default value
        /// of <see cref="VoidValue"/>
        /// </summary>
        private DataValue defaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractDeclaration" /> class.
        /// </summary>
        protected AbstractDeclaration()
            : this(defaultIdentifier, new VoidValue())
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractDeclaration" /> class, copying
        /// information from the specified <paramref name="node"/>
        /// </summary>
        /// <param name="node">Instance to use as a duplication source</param>
        protected AbstractDeclaration(AbstractDeclaration node)
            : base(node)
        {
            // The properties are set rather than the fields, so the identifier is validated again
            // and change notification is raised.
            this.Identifier = node.Identifier;
            // The default value is cloned so that the copy and the source never share a mutable
            // DataValue, including its Units.
            this.DefaultValue = node.defaultValue.Clone() as DataValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractDeclaration" /> class with
        /// the specified <paramref name="identifier"/> and <paramref name="defaultValue"/>
        /// </summary>
        /// <param name="identifier">An identifier that adheres to the rules specified by <see cref="Utilities.IsValidIdentifier"/></param>
        /// <param name="defaultValue">An initial default value to assign; cannot be null</param>
        protected AbstractDeclaration(string identifier, DataValue defaultValue)
        {
            Identifier = identifier;
            // The DefaultValue setter is virtual, so a derived override such as the
            // channel-reference type check runs here, during base construction.
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Gets or sets the node identifier which is used by <see cref="AssignmentStatement"/>s and other nodes
        /// that reference these declarations.
        /// </summary>
        /// <value>The node identifier.</value>
        /// <remarks>This value should adhere to the rules set forth by <see cref="Utilities.IsValidIdentifier"/></remarks>
        [PropertyUIDisplay("Identifier")]
        public string Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                if (!Utilities.IsValidIdentifier(value))
                {
                    throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, Resources.InvalidIdentifier, value), "value");
                }
                if (identifier != value)
                {
                    identifier = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Identifier"));
                }
            }
        }

        /// <summary>
        /// Gets the type of the data contained by the node
        /// </summary>
        /// <value>The type of the data.</value>
        [XmlIgnore]
        public DataType DataType
        {
            get
            {
                // DataType, Units and equality all assume defaultValue is non-null. The
                // DefaultValue setter enforces this.
                return defaultValue.Type;
            }
        }

        /// <summary>
        /// Gets or sets the default value used by the variable.
        /// </summary>
        /// <value>The default value.</value>
        public virtual DataValue DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                // Unlike the other setters, this raises a change event even when the same value is
                // assigned again.
                if (value == null) { throw new ArgumentNullException("value"); }
                defaultValue = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("DefaultValue"));
            }
        }

        /// <summary>
        /// Gets or sets the physical units represented by the variable.
        /// </summary>
        /// <value>The units of the value.</value>
        [XmlIgnore]
        [PropertyUIDisplay("AbstractDeclaration.Units")]
        public string Units
        {
            get
            {
                return defaultValue.Units;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("value"); }
                if (defaultValue.Units != value)
                {
                    // Units live on the DataValue itself, so replacing DefaultValue also replaces
                    // the units.
                    defaultValue.Units = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Units"));
                }
            }
        }

        /// <summary>
        /// Always returns true as Declaration nodes cannot be added or removed once constructed
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        internal override bool CheckRemoveProtection(int Index)
        {
            return true;
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            return false;
        }

        #region IEquatable<AbstractDeclaration> Members

        /// <summary>
        /// Determines whether the specified <see cref="AbstractDeclaration"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="AbstractDeclaration"/> to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="AbstractDeclaration"/> is equal to this instance; 
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(AbstractDeclaration other)
        {
            if (other == null)
            {
                return false;
            }

            // Equality covers the value and the identifier only. Description is not part of it.
            return (
                this.DefaultValue.Equals(other.DefaultValue) &&
                this.Identifier.Equals(other.Identifier))
                ;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the same two members that Equals compares, keeping the Equals and GetHashCode
            // contract.
            return new { DefaultValue, Identifier }.GetHashCode();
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
            AbstractDeclaration other = obj as AbstractDeclaration;
            if (other == null) { return false; }
            return this.Equals(other);
        }

        #endregion
    }
}

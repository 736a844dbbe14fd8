using System;
using System.ComponentModel;
using System.Linq;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents a declaration of an identifier that references a channel
    /// </summary>
    public class ChannelReferenceDeclaration : AbstractDeclaration, IEquatable<ChannelReferenceDeclaration>
    {
        /// <summary>
        /// Represents the identifier assigned to the variable by default
        /// </summary>
        private const string DefaultIdentifier = "ChannelReference";

        /// <summary>
        /// Backs the public <see cref="Channel"/> property.  Initialized to validate that the value is never null.
        /// </summary>
        private SystemDefinitionChannelResource channel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelReferenceDeclaration"/> class
        /// </summary>
        public ChannelReferenceDeclaration()
            : this(DefaultIdentifier, new SystemDefinitionChannelResource(String.Empty))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelReferenceDeclaration"/> class
        /// </summary>
        /// <param name="node"><see cref="ChannelReferenceDeclaration"/> instance to use as a duplication source</param>
        public ChannelReferenceDeclaration(ChannelReferenceDeclaration node)
            : base(node)
        {
            // The copy constructor clones the channel resource rather than sharing it, so the copy
            // gets its own change subscription and edits to one channel never reach the other
            // declaration.
            Channel = node.Channel.Clone() as SystemDefinitionChannelResource;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelReferenceDeclaration"/> class with the specified
        /// <paramref name="identifier"/> and <paramref name="channel"/>
        /// </summary>
        /// <param name="identifier">An identifier that adheres to the rules specificed by <see cref="Utilities.IsValidIdentifier"/></param>
        /// <param name="channel">A non-null channel to reference</param>
        /// <param name="channelType">The type of channel to reference</param>
        public ChannelReferenceDeclaration(string identifier, SystemDefinitionChannelResource channel, ChannelSizeType channelType) : base(identifier, BuildDefaultValueByType(channelType))
        {
            // Setting through the property rejects null and hooks PropertyChanged on the new
            // channel, so changes inside the channel are raised as a "Channel" change on this
            // node.
            Channel = channel;
            Uid = ResXKeys.ChannelReferenceDeclaration;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelReferenceDeclaration"/> class with the specified
        /// <paramref name="identifier"/> and <paramref name="channel"/>
        /// </summary>
        /// <param name="identifier">An identifier that adheres to the rules specificed by <see cref="Utilities.IsValidIdentifier"/></param>
        /// <param name="channel">A non-null channel to reference</param>
        public ChannelReferenceDeclaration(string identifier, SystemDefinitionChannelResource channel)
            : this(identifier, channel, ChannelSizeType.Scalar)
        { }

        /// <summary>
        /// Creates a new node by copying data from an existing node.
        /// </summary>
        /// <param name="node"></param>
        internal ChannelReferenceDeclaration(AbstractDeclaration node)
            : this(node.Identifier, new SystemDefinitionChannelResource(String.Empty))
        {
            this.Description = node.Description;
            if (node is ParameterDeclaration)
            {
                // Set through Channel, so the new resource is subscribed for change forwarding.
                this.Channel = new SystemDefinitionChannelResource((node as ParameterDeclaration).DefaultAssignment);
            }
            // An array default value from the source maps to a vector channel. Any other type
            // keeps the scalar default set by the chained constructor.
            if (node.DefaultValue.Type == DataType.Array)
                this.ChannelType = ChannelSizeType.Vector;
            this.Units = node.Units;
        }

        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        /// <value>The channel.</value>
        [PropertyUIDisplay("ChannelReferenceDeclaration.Channel")]
        public SystemDefinitionChannelResource Channel
        {
            get
            {
                return this.channel;
            }
            set
            {
                // A null channel is rejected so that AllocateData, Equals and GetHashCode can
                // always dereference Channel.
                if (value == null) { throw new ArgumentNullException("value"); }
                // Assigning the same instance again changes nothing, so forwarding goes on.
                if (this.channel != value)
                {
                    if (this.channel != null) { this.channel.PropertyChanged -= this.PropertyChangedForwardingDefaultAssignment; }
                    this.channel = value;
                    this.channel.PropertyChanged += this.PropertyChangedForwardingDefaultAssignment;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("Channel"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public override DataValue DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                // Only a double or a double array may back a channel reference. ChannelType relies
                // on this to tell scalar from vector.
                if (value is DoubleValue || value is DataValueArray<DoubleValue>)
                {
                    base.DefaultValue = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("DefaultValue"));
                }
                else
                {
                    throw new ArgumentException(Resources.InvalidChannelReferenceValue, "value");
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the channel.
        /// </summary>
        /// <value>The type of the channel.</value>
       [XmlIgnore]
       public ChannelSizeType ChannelType
        {
            get
            {
                // Anything other than a DoubleValue is reported as Vector. The DefaultValue setter
                // ensures the only other possibility is a double array.
                if (DefaultValue is DoubleValue)
                    return ChannelSizeType.Scalar;
                return ChannelSizeType.Vector;
            }
            set
            {
                DataValue newdefaultValue = BuildDefaultValueByType(value);
                // A freshly built value is compared with the current one, so the assignment is
                // skipped only when DataValue equality holds between them.
                if (DefaultValue != newdefaultValue)
                {
                    this.DefaultValue = newdefaultValue;
                }
            }
        }
        #region Conversion Operators

        /// <summary>
        /// Converts a ChannelReferenceDeclaration to a ParameterDeclaration.
        /// </summary>
        /// <param name="node">ChannelReferenceDeclaration node to convert</param>
        public static explicit operator ParameterDeclaration(ChannelReferenceDeclaration node)
        {
            return new ParameterDeclaration(node);
        }

        /// <summary>
        /// Converts a ChannelReferenceDeclaration to a LocalDeclaration.
        /// </summary>
        /// <param name="node">ChannelReferenceDeclaration node to convert</param>
        public static explicit operator LocalDeclaration(ChannelReferenceDeclaration node)
        {
            return new LocalDeclaration(node);
        }
        #endregion
        #region IEquatable<ChannelReferenceDeclaration> Members

        /// <summary>
        /// Determines whether the specified <see cref="ChannelReferenceDeclaration"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="ChannelReferenceDeclaration"/> to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="ChannelReferenceDeclaration"/> is equal to this instance; 
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(ChannelReferenceDeclaration other)
        {
            if (other == null) { return false; }
            return base.Equals(other) &&
                this.Channel.Equals(other.Channel);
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
            // Channel is wrapped in an anonymous type so its hash is combined with the base hash
            // through XOR.
            return base.GetHashCode() ^ new { Channel }.GetHashCode();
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
            ChannelReferenceDeclaration other = obj as ChannelReferenceDeclaration;
            if (other == null) { return false; }
            return this.Equals(other);
        }

        /// <summary>
        /// Relays any change inside the referenced channel as a change of this node's "Channel"
        /// property.
        /// </summary>
        internal void PropertyChangedForwardingDefaultAssignment(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(this, new PropertyChangedEventArgs("Channel"));
        }

        /// <summary>
        /// Allocates data for the current node; any supporting nodes must be allocated in this method
        /// </summary>
        /// <param name="compiler">Reference to the <see cref="Compiler"/> instance that is used to construct the set of variables
        /// available at run-time</param>
        internal override void AllocateData(Compiler compiler)
        {
            // An array default value contributes its element type, so a vector channel is
            // allocated with the element type rather than with Array.
            DataType type = (DefaultValue.Type == DataType.Array) ? ((DataValueArray)DefaultValue).ChildType : DefaultValue.Type;
            long flags = 0;

            // This flag is set for every channel reference. The other bits depend on what the
            // compiler knows about the channel.
            flags |= Compiler.FlagEuChannel;

            int dataIndex = -1, faultIndex = -1;
            // For an unknown channel the indices stay -1 and only the base flag is set, but the
            // variable is still created so later references to the identifier still resolve.
            if (compiler.DoesChannelExist(this.Channel.Channel))
            {
                // A scalar or vector mismatch is only reported as an event. Allocation continues
                // with the declared type.
                if (!compiler.IsChannelOfType(this.Channel.Channel, this.ChannelType))
                {
                    compiler.ReportEvent(CompilationEvent.ChannelReferenceTypeMismatch(this, this.Channel.Channel));
                }
                if (ChannelType == ChannelSizeType.Vector)
                {
                    flags |= Compiler.FlagArray;
                    flags |= Compiler.FlagInlineArray;
                }
                if (compiler.IsChannelFaultable(this.Channel.Channel))
                    flags |= Compiler.FlagFaultable;
                if (!compiler.IsChannelWritable(this.Channel.Channel))
                    flags |= Compiler.FlagReadOnly;
                dataIndex = compiler.GetChannelDataIndex(this.Channel.Channel);
                faultIndex = compiler.GetChannelFaultIndex(this.Channel.Channel);
            }
            else
            {
                compiler.ReportEvent(CompilationEvent.InvalidChannelReferenceMapping(this, this.Channel.Channel));
            }

            // The compiler signals a duplicate identifier with ArgumentException, which is turned
            // into a redeclaration event instead of aborting compilation.
            try
            {
                compiler.CreateEuChannelVariable(type, this.Identifier, compiler.GetVectorChannelSize(this.Channel.Channel), flags, dataIndex, faultIndex);
            }
            catch (ArgumentException)
            {
                compiler.ReportEvent(CompilationEvent.VariableRedeclaration(this, this.Identifier));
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
            // No instructions are emitted. The push and pop keep the child path in step with the
            // node's Index.
            compiler.PushChild(Index);
            // do nothing
            compiler.PopChild();
        }

        private static DataValue BuildDefaultValueByType(ChannelSizeType type)
        {
            switch (type)
            {
                case ChannelSizeType.Scalar:
                    return new DoubleValue();
                case ChannelSizeType.Vector:
                    return new DoubleValueArray();
                default:
                    // Any ChannelSizeType value other than Scalar or Vector makes construction and
                    // ChannelType assignment throw.
                    throw new NotImplementedException("Channel type not supported: " + type.ToString());
            }
        }
    }
}

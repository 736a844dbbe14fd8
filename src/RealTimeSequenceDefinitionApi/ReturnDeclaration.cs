using System;
using System.Linq;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents an output variable or a return variable from a sequence.
    /// </summary>
	public class ReturnDeclaration : AbstractDeclaration
	{
        private const string defaultIdentifier = "Output";

        /// <summary>
        /// Initializes a new instance of the <see cref="ReturnDeclaration"/>
        /// class.
        /// </summary>
		public ReturnDeclaration()
            : this(defaultIdentifier, new VoidValue())
		{
		}

        /// <summary>
        /// Creates a copy of a ReturnDeclaration node with the same properties as the given ReturnDeclaration node.
        /// </summary>
        /// <param name="node">The ReturnDeclaration node to copy.</param>
        public ReturnDeclaration(ReturnDeclaration node)
            : base(node)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReturnDeclaration"/>
        /// class with the specified identifier and default value.
        /// </summary>
        /// <param name="identifier">The name given to the return variable.</param>
        /// <param name="defaultValue">The default value of the return variable.</param>
        public ReturnDeclaration(string identifier, DataValue defaultValue)
            : base(identifier, defaultValue)
        {
            Uid = ResXKeys.ReturnDeclaration;
        }

        /// <summary>
        /// The default value of the return declaration.
        /// </summary>
        [PropertyUIDisplay("Default Value", DottedProperty = "Value")]
        public override DataValue DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
                OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("DefaultValue"));
                OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Value"));
            }
        }

        internal override void Compile(Compiler compiler)
        {
            compiler.PushChild(Index);

            // Void returns need no default. Slot 1 is written directly, so return values are
            // expected at a fixed offset.
            if (DefaultValue.Type != DataType.Void && !compiler.IsCurrentSequenceTopLevel)
            {
                compiler.AddInstruction(Instruction.DefaultAssign(string.Empty, 1));
            }

            compiler.PopChild();
        }
    }
}

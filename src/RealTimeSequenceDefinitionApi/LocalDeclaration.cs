using System;
using System.Linq;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents a local variable declaration within a sequence.
    /// </summary>
    public class LocalDeclaration : AbstractDeclaration
    {
        private const string DefaultIdentifier = "LocalVariable";

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalDeclaration"/>
        /// class.
        /// </summary>
        public LocalDeclaration()
            : this(DefaultIdentifier, new DoubleValue())
        { 
        }

        /// <summary>
        /// Creates a copy of a LocalDeclaration node with the same properties as the given LocalDeclaration node.
        /// </summary>
        /// <param name="node">The LocalDeclaration node to copy.</param>
        public LocalDeclaration(LocalDeclaration node)
            : base(node)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalDeclaration"/>
        /// class with the specified identifier and default value.
        /// </summary>
        /// <param name="identifier">The name of the declared variable.</param>
        /// <param name="defaultValue">The default value of the declared
        /// variable.</param>
        public LocalDeclaration(string identifier, DataValue defaultValue)
            : base(identifier, defaultValue)
        {
            Uid = ResXKeys.LocalDeclaration;
        }

        internal LocalDeclaration(AbstractDeclaration node)
            : base(node)
        {
        }

        /// <summary>
        /// Value of the local declaration.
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
                // Only a different instance raises the change event; assigning the same object
                // again is ignored.
                if (!ReferenceEquals(value, base.DefaultValue))
                {
                    base.DefaultValue = value;
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("DefaultValue"));
                }
            }
        }

        /// <summary>
        /// Converts a LocalDeclaration instance to a ParameterDeclaration instance.
        /// </summary>
        /// <param name="node">The LocalDeclaration to convert.</param>
        /// <returns>An equivalent ParameterDeclaration.</returns>
        public static explicit operator ParameterDeclaration(LocalDeclaration node)
        {
            return new ParameterDeclaration(node);
        }

        /// <summary>
        /// Converts a LocalDeclaration instance to a ChannelReferenceDeclaration instance.
        /// </summary>
        /// <param name="node">The LocalDeclaration to convert.</param>
        /// <returns>An equivalent ChannelReferenceDeclaration.</returns>
        public static explicit operator ChannelReferenceDeclaration(LocalDeclaration node)
        {
            return new ChannelReferenceDeclaration(node);
        }

        internal override void AllocateData(Compiler compiler)
        {
            // Arrays are allocated with their element type and the array and inline array flags;
            // scalars use their own type and no flags.
            var type = DefaultValue.Type == DataType.Array ? (DefaultValue as DataValueArray).ChildType : DefaultValue.Type;
            var flags = DefaultValue.Type == DataType.Array ? Compiler.FlagArray | Compiler.FlagInlineArray : 0L;
            
            // The read-only flag marks an imported array; Compile reads it back to skip the
            // default assignment.
            if (DefaultValue is ImportedDoubleValueArray)
                flags |= Compiler.FlagReadOnly;

            // An allocation failure is reported as a compilation event rather than thrown, so the
            // other declarations still get allocated.
            try
            {
                compiler.CreateVariable(type, Identifier, DefaultValue.Size, flags,DefaultValue);
            }
            catch (Exception e)
            {
                compiler.ReportEvent(
                    CompilationEvent.LocalDeclarationError(
                        this, e.Message, Identifier));
            }
        }

        internal override void Compile(Compiler compiler)
        {
            compiler.PushChild(Index);
            // Top-level sequences emit no default assignment here; nested ones reset the variable
            // on each run.
            if (!compiler.IsCurrentSequenceTopLevel)
            {
                DataSpaceIndexEntry entry;
                // This requires AllocateData to have created the variable first.
                var offset = compiler.RequestExistingVariable(Identifier, out entry);
                // If this is an imported array, then we don't need to write data to it, since it is already being taken from
                // the data file.
                if ((entry.flags & Compiler.FlagReadOnly) == 0)
                    compiler.AddInstruction(
                        Instruction.DefaultAssign(string.Empty, (int)offset));
            }
            compiler.PopChild();
        }

        /// <summary>
        /// Imported arrays resolve their data file against the root file path, so Root must be set
        /// by then.
        /// </summary>
        internal override void OnDeserialized()
        {
            if (DefaultValue is ImportedDoubleValueArray)
                (DefaultValue as ImportedDoubleValueArray).OnDeserialized(Root.FilePath);
            base.OnDeserialized();
        }

        internal override void OnSerializing()
        {
            if (DefaultValue is ImportedDoubleValueArray)
                (DefaultValue as ImportedDoubleValueArray).OnSerializing(Root.FilePath);
            base.OnSerializing();
        }

        internal override void OnSerialized()
        {
            if (DefaultValue is ImportedDoubleValueArray)
                (DefaultValue as ImportedDoubleValueArray).OnSerialized(Root.FilePath);
            base.OnSerialized();
        }
    }
}

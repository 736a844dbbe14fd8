/*
 * The top-level program shape, whose default constructor creates three fixed children: Setup, Main
 * and CleanUp at indexes 0, 1 and 2. Compile emits them in that order, adds a CleanUp instruction
 * between Main and the clean-up body, and adds a Return at the end. All of this sits between a
 * PushChild of this node's Index and a PopChild. Removal is reported as protected and no child
 * type may be inserted, so the sections can only be replaced through the property setters.
 */
using System;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    public class Code : BaseNode, IEquatable<Code>
    {
        #region Fields
        /// <summary>
        /// These indexes must match the insert order in the default constructor and the slots the
        /// properties read.
        /// </summary>
        internal const int SETUP_INDEX = 0;
        internal const int MAIN_INDEX = 1;
        internal const int CLEAN_UP_INDEX = 2;
        #endregion

        #region Constructors
        public Code()
        {
            // Inserted in ascending index order, so each section lands in the slot its constant
            // names.
            InsertAndLinkChild(SETUP_INDEX, new Setup());
            InsertAndLinkChild(MAIN_INDEX, new Main());
            InsertAndLinkChild(CLEAN_UP_INDEX, new CleanUp());

            Uid = ResXKeys.Code;
        }

        public Code(Code node)
            : base(node)
        {
        }
        #endregion

        #region Properties

        public Setup Setup
        {
            get
            {
                return (Setup)GetChild(SETUP_INDEX);
            }

            set
            {
                SetChild(SETUP_INDEX, value);
            }
        }

        [System.Xml.Serialization.XmlElement(typeof(Main))]
        public Main Main
        {
            get
            {
                return (Main)GetChild(MAIN_INDEX);
            }

            set
            {
                SetChild(MAIN_INDEX, value);
            }
        }

        [System.Xml.Serialization.XmlElement(typeof(CleanUp))]
        public CleanUp CleanUp
        {
            get
            {
                return (CleanUp)GetChild(CLEAN_UP_INDEX);
            }

            set
            {
                SetChild(CLEAN_UP_INDEX, value);
            }
        }
        #endregion

        #region Methods
        #region IEquatable<T> Members

        public bool Equals(Code other)
        {
            if (other == null)
            {
                return false;
            }

            // All three sections must be equal; the order of the checks does not change the
            // result.
            return CleanUp.Equals(other.CleanUp)
                && Main.Equals(other.Main)
                && Setup.Equals(other.Setup);
        }

        #endregion

        #region ObjectOverrides
        public override int GetHashCode()
        {
            return new { CleanUp, Main, Setup }.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            Code other = obj as Code;
            if (other == null)
            {
                return false;
            }

            return Equals(other);
        }

        #endregion

        #endregion

        #region Internal
        internal override void AllocateData(Compiler compiler)
        {
            Setup.AllocateData(compiler);
            Main.AllocateData(compiler);
            CleanUp.AllocateData(compiler);
        }

        internal override void Compile(Compiler compiler)
        {
            compiler.PushChild(this.Index);
            Setup.Compile(compiler);
            Main.Compile(compiler);
            // This marker comes after all Main code and before the clean-up body; moving it
            // changes which instructions come after it.
            compiler.AddInstruction(Instruction.CleanUp(string.Empty));
            CleanUp.Compile(compiler);
            // Return is emitted last, after the clean-up body.
            compiler.AddInstruction(Instruction.Return(string.Empty));
            compiler.PopChild();
        }

        internal override bool CheckRemoveProtection(int Index)
        {
            // Returns true for every index, and IsChildTypeInsertableAt refuses every insertion,
            // so the three sections stay in place.
            return true;
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            return false;
        }
        #endregion
    }
}

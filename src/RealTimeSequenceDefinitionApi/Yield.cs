using System;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Yields control of the current thread to the scheduler, which hands execution off to another thread of the same or higher priority.
    /// </summary>
    public class Yield :
        Statement, IEquatable<Yield>
    {
        public Yield()
            : base()
        {
            Uid = Internal.ResXKeys.Yield;
        }

        public Yield(Yield node)
            : base(node)
        {
        }

        /// <summary>
        /// A yield stores no data, so there is nothing to allocate.
        /// </summary>
        internal override void AllocateData(Compiler compiler)
        {
        }

        internal override void Compile(Compiler compiler)
        {
            // Push index
            compiler.PushChild(this.Index);

            compiler.AddInstruction(Instruction.Yield(String.Empty));

            // Pop index
            compiler.PopChild();
        }

        /// <summary>
        /// A yield may always be removed.
        /// </summary>
        internal override bool CheckRemoveProtection(int Index)
        {
            return true;
        }

        /// <summary>
        /// A yield is a leaf, so no child of any type can be inserted into it.
        /// </summary>
        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            return false;
        }

        #region IEquatable<Yield> Members

        public bool Equals(Yield other)
        {
            if (other == null)
            {
                return false;
            }

            // Check the interesting things.
            return true;
        }

        /// <summary>
        /// All yields compare equal, so a constant hash stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        public override bool Equals(Statement other)
        {
            Yield yield = other as Yield;
            if (yield == null)
            {
                return false;
            }
            return Equals(yield);
        }

        #endregion
    }
}

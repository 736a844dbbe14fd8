/*
 * Abstract base for a section of code held as one Block body at child index 0; CleanUp and
 * CaseStatement derive from it, and CaseStatement adds a further child. AddStatement and
 * ClearStatements forward to the body, and equality and hashing look only at the body. Compile
 * brackets the body's output with a PushChild of this node's Index and a PopChild.
 */
using System;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    public abstract class CodeSection : BaseNode, IEquatable<CodeSection>
    {
        #region Fields
        internal const int BODY_INDEX = 0;
        #endregion

        #region Constructors
        /// <summary>
        /// The default body is created here, so derived constructors can place further children
        /// after index 0.
        /// </summary>
        protected CodeSection()
        {
            InsertAndLinkChild(BODY_INDEX, new Block());
            Uid = ResXKeys.CodeSection;
        }

        protected CodeSection(CodeSection node)
            : base(node)
        {
        }
        #endregion

        #region Properties

        public Block Body
        {
            get
            {
                return (Block)GetChild(BODY_INDEX);
            }

            set
            {
                SetChild(BODY_INDEX, value);
            }
        }
        #endregion

        #region Methods

        #region IEquatable<T> Members

        public bool Equals(CodeSection other)
        {
            if (other == null)
            {
                return false;
            }

            return Body.Equals(other.Body);
        }
        #endregion

        #region ObjectOverrides
        public override int GetHashCode()
        {
            return new { Body }.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            CodeSection other = obj as CodeSection;
            if (other == null)
            {
                return false;
            }

            return Equals(other);
        }

        #endregion

        /// <summary>
        /// Forwards to the current Body, so after Body is replaced, later additions go to the new
        /// block.
        /// </summary>
        public void AddStatement(Statement statement)
        {
            Body.AddStatement(statement);
        }

        public void ClearStatements()
        {
            Body.ClearStatements();
        }
        #endregion

        #region Internal
        internal override void AllocateData(Compiler compiler)
        {
            Body.AllocateData(compiler);
        }

        internal override void Compile(Compiler compiler)
        {
            // Pushed before and popped after the body, so the body's instructions are compiled
            // under this section's index.
            compiler.PushChild(this.Index);
            Body.Compile(compiler);
            compiler.PopChild();
        }

        internal override bool CheckRemoveProtection(int Index)
        {
            // Reported as protected for every index, and no child type is insertable, so the body
            // slot changes only through the Body setter; derived classes inherit this unless they
            // override it.
            return true;
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            return false;
        }
        #endregion
    }
}

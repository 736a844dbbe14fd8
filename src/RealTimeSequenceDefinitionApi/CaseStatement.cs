/*
 * One case arm: a CodeSection whose body sits at child 0 and whose case-value Expression sits at
 * child 1. Equality, hashing and data allocation extend the CodeSection versions by also covering
 * the case value.
 */
using System;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    public class CaseStatement : CodeSection, IEquatable<CaseStatement>
    {
        #region Fields
        /// <summary>
        /// Slot 1, because the CodeSection constructor has already filled slot 0 with the body.
        /// </summary>
        internal const int CASE_VALUE_INDEX = 1;
        #endregion

        #region Constructors
        public CaseStatement()
        {
            // Runs after the base constructor has inserted the default Block, so the new
            // Expression goes in beside the body rather than in front of it.
            InsertAndLinkChild(CASE_VALUE_INDEX, new Expression("CaseValue"));
            Uid = ResXKeys.Case;
        }

        public CaseStatement(CaseStatement node)
            : base(node)
        {
        }

        /// <summary>
        /// Both defaults created by this() are replaced through SetChild, so the arguments become
        /// the actual children.
        /// </summary>
        public CaseStatement(Expression caseValue, Block body)
            : this()
        {
            CaseValue = caseValue;
            Body = body;
        }

        #endregion

        #region Properties
        [PropertyUIDisplayAttribute("Case Value", DottedProperty = "ExpressionString")]
        public Expression CaseValue
        {
            get
            {
                return (Expression)GetChild(CASE_VALUE_INDEX);
            }

            set
            {
                SetChild(CASE_VALUE_INDEX, value);
            }
        }
        #endregion

        #region Methods
        #region ObjectOverrides
        public override bool Equals(object obj)
        {
            CaseStatement other = obj as CaseStatement;
            if (other == null)
            {
                return false;
            }

            return Equals(other);
        }

        public override int GetHashCode()
        {
            // Combines the body-based base hash with the case value's hash, the same two parts
            // that Equals compares.
            return base.GetHashCode() ^ new { CaseValue }.GetHashCode();
        }
        #endregion

        #region IEquatable CaseStatement
        public bool Equals(CaseStatement other)
        {
            if (other == null)
            {
                return false;
            }

            // Member by member comparison.
            return base.Equals(other) && CaseValue.Equals(other.CaseValue);
        }
        #endregion
        #endregion

        #region Internal
        internal override void AllocateData(Compiler compiler)
        {
            // The case value is allocated before the body.
            CaseValue.AllocateData(compiler);
            base.AllocateData(compiler);
        }
        #endregion
    }
}

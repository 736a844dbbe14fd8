/*
 * A container whose children, from index 0 on, are CaseStatement objects, exposed as the CaseList
 * array for XML serialization and for callers. Reading CaseList builds a new array, assigning it
 * replaces every child, and AddCase appends a single case. Equality compares the cases in order.
 * AllocateData forwards to each case in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    public class Cases : BaseNode, IEquatable<Cases>
    {
        #region Fields
        /// <summary>
        /// Cases occupy every child slot from this index on, with no fixed children before them.
        /// </summary>
        internal const int CASES_START_INDEX = 0;
        #endregion

        #region Constructors
        public Cases()
        {
            Uid = ResXKeys.Cases;
        }

        public Cases(Cases node)
            : base(node)
        {
        }

        public Cases(CaseStatement[] caseList)
            : this()
        {
            CaseList = caseList;
        }
        #endregion

        #region Properties
        [System.Xml.Serialization.XmlElement(ElementName = "CaseStatement")]
        public CaseStatement[] CaseList
        {
            get
            {
                // The foreach casts each child to CaseStatement, and the returned array is a
                // snapshot that can be changed without affecting this node.
                List<CaseStatement> caseList = new List<CaseStatement>();
                foreach (CaseStatement node in GetChildren(CASES_START_INDEX))
                {
                    caseList.Add(node);
                }

                return caseList.ToArray();
            }

            set
            {
                // A null array clears the cases and adds none; supplied instances are appended as
                // they are.
                ClearChildren(CASES_START_INDEX);
                if (value != null)
                {
                    foreach (CaseStatement caseStatement in value)
                    {
                        AppendChild(caseStatement);
                    }
                }
            }
        }
        #endregion

        #region Methods
        public void AddCase(CaseStatement caseToAdd)
        {
            AppendChild(caseToAdd);
        }

        public void ClearCases()
        {
            ClearChildren(CASES_START_INDEX);
        }
        #endregion

        #region Internal
        internal override void AllocateData(Compiler compiler)
        {
            foreach (CaseStatement caseStatement in CaseList)
            {
                caseStatement.AllocateData(compiler);
            }
        }

        internal override bool CheckRemoveProtection(int Index)
        {
            // Removal is reported as unprotected for every index.
            return false;
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            // Only the exact CaseStatement type is accepted, not derived types, at indexes 0
            // through Children.Count; with 2 cases, index 2 appends and index 3 is refused.
            return type == typeof(CaseStatement)
                && index >= 0
                && !(index > Children.Count);
        }

        #region IEquatable<T> Members

        public bool Equals(Cases other)
        {
            if (other == null)
            {
                return false;
            }

            // Order-sensitive: the same cases in a different order are unequal.
            return this.CaseList.SequenceEqual(other.CaseList);
        }
        #endregion

        #region ObjectOverrides
        public override int GetHashCode()
        {
            // XOR gives 0 when there are no cases and ignores their order.
            int hashCode = 0;
            foreach (CaseStatement caseStatement in CaseList)
            {
                hashCode ^= new { caseStatement }.GetHashCode();
            }

            return hashCode;
        }

        public override bool Equals(object obj)
        {
            Cases other = obj as Cases;
            if (other == null)
            {
                return false;
            }

            return Equals(other);
        }
        #endregion
        #endregion
    }
}

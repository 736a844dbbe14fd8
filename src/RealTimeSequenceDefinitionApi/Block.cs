/*
 * Holds an ordered list of Statement children and a name, and serves as the body container for
 * code sections. Reading Statements builds a fresh array each time, so editing that array does not
 * change the block. Changes go through the Statements setter, AddStatement or ClearStatements.
 * Equality and hashing look only at the statements. Compile wraps the statements' output between a
 * PushChild of this block's Index and a matching PopChild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    public class Block : Statement, IEquatable<Block>
    {
        #region Fields
        /// <summary>
        /// Never null: it starts empty and the Name setter rejects null.
        /// </summary>
        private string name;
        #endregion

        #region Constructors
        public Block()
        {
            this.name = string.Empty;
            Uid = ResXKeys.Block;
        }

        public Block(Block node)
            : base(node)
        {
            this.name = node.name;
        }

        /// <summary>
        /// Each element is passed to Utilities.CallArbitraryConstructor with its runtime type and
        /// itself as the only argument, and the returned object is appended, not the element. A
        /// null array throws at once; a null element throws when it is reached, after the earlier
        /// elements have already been appended.
        /// </summary>
        public Block(Statement[] statements)
            : this()
        {
            if (statements == null)
            {
                throw new ArgumentNullException("statements");
            }

            foreach (Statement statement in statements)
            {
                if (statement == null)
                {
                    throw new ArgumentNullException("statements", "One or more of the array elements is a null reference.");
                }

                this.AppendChild((Statement)Utilities.CallArbitraryConstructor(statement.GetType(), new object[] { statement }));
            }
        }
        #endregion

        #region Properties
        [System.Xml.Serialization.XmlElement(ElementName = "Statement")]
        public Statement[] Statements
        {
            get
            {
                // Built anew on every read, so the returned array is a snapshot; the foreach casts
                // each child to Statement.
                List<Statement> statementList = new List<Statement>();
                foreach (Statement node in GetChildren())
                {
                    statementList.Add(node);
                }

                return statementList.ToArray();
            }

            set
            {
                // Assigning clears all existing children first. A null array leaves the block
                // empty, and the given instances are appended as they are, unlike in the array
                // constructor.
                ClearChildren();
                if (value != null)
                {
                    foreach (Statement statement in value)
                    {
                        AppendChild(statement);
                    }
                }
            }
        }

        [PropertyUIDisplay("Block.Name")]
        [System.Xml.Serialization.XmlAttribute("Name")]
        [DefaultValue("")]
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }

                // Assigning the same string again raises no PropertyChanged event.
                if (this.name != value)
                {
                    this.name = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }
        #endregion

        #region Methods
        #region IEquatable<T> Members
        public bool Equals(Block other)
        {
            if (other == null)
            {
                return false;
            }

            // Order matters: two blocks holding equal statements in a different order are unequal.
            // Name is not compared.
            return Statements.SequenceEqual(other.Statements);
        }
        #endregion

        #region ObjectOverrides
        public override int GetHashCode()
        {
            // XOR makes the result independent of statement order and gives 0 for an empty block;
            // two statements with the same hash cancel each other out.
            int hashCode = 0;
            foreach (Statement statement in Statements)
            {
                hashCode ^= new { statement }.GetHashCode();
            }

            return hashCode;
        }
        #endregion

        #region PolymorphicOverrides
        public override bool Equals(Statement other)
        {
            Block otherBlock = other as Block;
            if (otherBlock == null)
            {
                return false;
            }

            return Equals(otherBlock);
        }
        #endregion

        public void AddStatement(Statement statement)
        {
            this.AppendChild(statement);
        }

        public void ClearStatements()
        {
            ClearChildren();
        }
        #endregion

        #region Internal
        internal override void AllocateData(Compiler compiler)
        {
            foreach (Statement statement in Statements)
            {
                statement.AllocateData(compiler);
            }
        }

        internal override void Compile(Compiler compiler)
        {
            // This push and the PopChild after the loop bracket the output of all the statements,
            // so each needs the other.
            compiler.PushChild(this.Index);
            foreach (Statement statement in Statements)
            {
                statement.Compile(compiler);
            }

            compiler.PopChild();
        }

        internal override bool CheckRemoveProtection(int Index)
        {
            // Returns false for every index, unlike Code and CodeSection, which return true.
            return false;
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            // Accepts only concrete subclasses of Statement (Statement itself fails IsSubclassOf)
            // at indexes from 0 to Children.Count inclusive; with 3 children, index 3 appends and
            // index 4 is refused.
            return type.IsSubclassOf(typeof(Statement))
                && type.IsAbstract == false
                && index >= 0
                && !(index > Children.Count);
        }
        #endregion
    }
}

using System;
using System.ComponentModel;
using System.Xml.Serialization;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Base class for all loop-like node types
    /// </summary>
    [XmlInclude(typeof(DoWhileLoop))]
    [XmlInclude(typeof(ForEachLoop))]
    [XmlInclude(typeof(ForLoop))]
    [XmlInclude(typeof(WhileLoop))]
    public abstract class AbstractLoop : Statement
    {
        /// <summary>
        /// Represents the index of the body block
        /// </summary>
        internal const int BODY_INDEX = 0;

        /// <summary>
        /// Backs the public <see cref="AutoYield"/> property, initialized to true
        /// </summary>
        private bool autoyield;

        /// <summary>
        /// Custructs a new instance of the <see cref="AbstractLoop"/> class
        /// </summary>
        protected AbstractLoop()
        {
            // The body block is always child 0. It can never be removed and can only be replaced
            // by SetChild with a compatible type.
            this.autoyield = true;
            this.InsertAndLinkChild(BODY_INDEX, new Block());
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="AbstractLoop"/> class as a duplicate
        /// of the specified <paramref name="node"/>
        /// </summary>
        /// <param name="node">Node to duplicate</param>
        protected AbstractLoop(AbstractLoop node) : base(node)
        {
            // The body is not created here. The base copy constructor clones child 0 from the
            // source.
            autoyield = node.AutoYield;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the task automatically yields at the end of each
        /// loop iteration.
        /// </summary>
        /// <value><c>true</c> if the task automatically yields at the end of each loop iteration; otherwise, <c>false</c>.</value>
        [PropertyUIDisplay("Auto Yield")]
        public bool AutoYield
        {
            get
            {
                return autoyield;
            }
            set
            {
                if (autoyield != value)
                {
                    autoyield = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("AutoYield"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the block node associated with the loop body
        /// </summary>
        /// <value>The <see cref="Block"/> associated with the loop body.</value>
        /// <exception cref="ArgumentNullException">Cannot set to null;  A body block must always exist.</exception>
        /// <remarks>The body block cannot be null</remarks>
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

        /// <summary>
        /// Adds the <paramref name="statement"/> to the body block
        /// </summary>
        /// <param name="statement">A <see cref="Statement"/> to execute within the body block</param>
        public void AddStatement(Statement statement)
        {
            Body.AddStatement(statement);
        }

        /// <summary>
        /// Empties the set of containing statements off of the current body block.
        /// </summary>
        public void ClearStatements()
        {
            Body.ClearStatements();
        }

        /// <summary>
        /// Allocates data for the current node; any supporting nodes must be allocated in this method
        /// </summary>
        /// <param name="compiler">Reference to the <see cref="Compiler"/> instance that is used to construct the set of variables
        /// available at run-time</param>
        internal override void AllocateData(Compiler compiler)
        {
            Body.AllocateData(compiler);
            // Every loop asks the compiler for a test variable after the body's own allocations.
            compiler.RequestTestVariable();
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
            Body.Compile(compiler);
            // A yield is emitted after the body, once per iteration, when AutoYield is enabled.
            if (AutoYield)
            {
                compiler.AddInstruction(Instruction.Yield(String.Empty));
            }
        }

        internal override bool CheckRemoveProtection(int Index)
        {
            return true;
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            return false;
        }
    }
}

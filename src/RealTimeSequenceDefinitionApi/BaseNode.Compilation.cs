namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    public abstract partial class BaseNode
    {
        /// <summary>
        /// Creates the variables this node and its children need in the current sequence's data
        /// space. Runs for every sequence before any code is compiled.
        /// </summary>
        internal virtual void AllocateData(Compiler compiler)
        {
        }

        /// <summary>
        /// Emits this node's instructions into the compiler's code space.
        /// </summary>
        internal virtual void Compile(Compiler compiler)
        {
        }
    }
}

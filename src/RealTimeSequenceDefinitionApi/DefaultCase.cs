using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// The body a switch runs when no case value matches.
    /// </summary>
    public class DefaultCase : CodeSection
    {
        public DefaultCase()
        {
            Uid = ResXKeys.DefaultCase;
        }

        public DefaultCase(DefaultCase node)
            : base(node)
        {
        }
    }
}

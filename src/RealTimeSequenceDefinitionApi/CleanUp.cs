/*
 * The CodeSection used for Code's clean-up slot, with its own Uid and a constructor that builds
 * from another CleanUp.
 */
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    public class CleanUp : CodeSection
    {
        #region Constructors
        public CleanUp()
        {
            Uid = ResXKeys.CleanUp;
        }

        public CleanUp(CleanUp node)
            : base(node)
        {
        }
        #endregion
    }
}

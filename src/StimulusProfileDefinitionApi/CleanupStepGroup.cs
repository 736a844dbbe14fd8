/*
 * A step group whose Uid is set to the clean-up resource key by the default and name-taking
 * constructors; the copy constructor sets nothing itself and relies on the base StepGroup copy.
 */
using NationalInstruments.VeriStand.Internal;

// Disable documentation comment warning
#pragma warning disable 1591
namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    public class CleanupStepGroup : StepGroup
    {
        public CleanupStepGroup()
        {
            Uid = ResXKeys.CleanUp;
        }

        public CleanupStepGroup(CleanupStepGroup node) : base(node)
        {
        }

        public CleanupStepGroup(string groupName) : base(groupName)
        {
            Uid = ResXKeys.CleanUp;
        }
    }
}

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>
    /// Represents a set of Actions to be completed before the test sequence is executed.
    /// </summary>
    public class SetupStepGroup : StepGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetupStepGroup"/> class.
        /// </summary>
        public SetupStepGroup()
        {
            // The copy constructor sets the Setup key again because the StepGroup copy constructor
            // keeps the base node's key.
            Uid = NationalInstruments.VeriStand.Internal.ResXKeys.Setup;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetupStepGroup"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public SetupStepGroup(SetupStepGroup node) : base(node)
        {
            Uid = NationalInstruments.VeriStand.Internal.ResXKeys.Setup;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetupStepGroup"/> class.
        /// </summary>
        /// <param name="groupName">The group name.</param>
        public SetupStepGroup(string groupName) : base(groupName)
        {
            Uid = NationalInstruments.VeriStand.Internal.ResXKeys.Setup;
        }
    }
}

/*
 * A step group that sets its Uid to the Main resource key when it is created by name or with no
 * arguments; copying is left entirely to the base constructor.
 */
using System;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
  public class MainStepGroup : StepGroup
  {
    public MainStepGroup(MainStepGroup node)
      : base(node)
    {

    }

    public MainStepGroup(String groupName)
      : base(groupName)
    {
       Uid = Internal.ResXKeys.Main; 
    }

    public MainStepGroup()
    {
      Uid = Internal.ResXKeys.Main; 
    }
  }
}

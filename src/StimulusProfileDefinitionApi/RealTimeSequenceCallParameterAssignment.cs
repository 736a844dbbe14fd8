/*
 * Holds one named argument for a real-time sequence call and raises property-changed notices when
 * its name or value changes. The value is stored as whatever its Clone returns. The node listens
 * to that stored object, so any change inside it is raised again as a Value change on this node.
 */
using System;
using System.ComponentModel;
using NationalInstruments.VeriStand.Atml;
using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ZipDistributionUtilities;
using System.Xml.Serialization;
using Action = NationalInstruments.VeriStand.Atml.Action;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
  public class RealTimeSequenceCallParameterAssignment : BaseNode
  {
    #region Fields

    string parametername;
    DataResource value;

    #endregion

    #region Methods

    public RealTimeSequenceCallParameterAssignment(string parameterName, DataResource value)
    {
      ParameterName = parameterName;
      Value = value;
    }

    public RealTimeSequenceCallParameterAssignment(string parameterName, SystemDefinitionChannelResource value)
      : this(parameterName, (DataResource) value)
    {
    }

    /// <summary>
    /// Starts with an empty name and a VoidValue.
    /// </summary>
    public RealTimeSequenceCallParameterAssignment()
      : this(String.Empty, new VoidValue())
    {
    }

    /// <summary>
    /// Goes through the setters, so the copied value is passed through Clone again and gets its own
    /// forwarding handler.
    /// </summary>
    public RealTimeSequenceCallParameterAssignment(RealTimeSequenceCallParameterAssignment node)
      : base(node)
    {
      ParameterName = node.parametername;
      Value = node.value;
    }

    #endregion

    #region Properties

    [XmlAttribute("Name")]
    public string ParameterName
    {
      get
      {
        return parametername;
      }
      set
      {
        if (parametername != value)
        {
          parametername = value;
          OnPropertyChanged(this, new PropertyChangedEventArgs("ParameterName"));
        }
      }
    }

    public DataResource Value
    {
      get
      {
        return value;
      }
      set
      {
        if (this.value != value)
        {
          // The handler comes off the old value before the swap, so the replaced object no longer
          // raises Value on this node. value must not be null, since Clone is called on it.
          if(this.value != null)
            this.value.PropertyChanged -= new PropertyChangedEventHandler(PropertyChangedForwarding);
          this.value = value.Clone() as DataResource;
          if (this.value != null)
            this.value.PropertyChanged += new PropertyChangedEventHandler(PropertyChangedForwarding);
          OnPropertyChanged(this, new PropertyChangedEventArgs("Value"));
        }
      }
    }

    #endregion

    private void PropertyChangedForwarding(object sender, PropertyChangedEventArgs e)
    {
      OnPropertyChanged(this, new PropertyChangedEventArgs("Value"));
    }
  }
}

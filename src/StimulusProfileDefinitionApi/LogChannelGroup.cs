using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using System.Linq;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
    /// <summary>Represents a group of channels that are logged together.</summary>
    public class LogChannelGroup : BaseNode
    {
        #region fields
        const string DEFAULTNAME = "Channel Group";
        string name;
        List<SystemDefinitionChannelResource> channels;
        #endregion fields
        #region methods
        /// <summary>Initializes a new instance of the LogChannelGroup class.</summary>
        /// <param name="name">The name of the Channel Group.</param>
        public LogChannelGroup(string name)
        {
            // Set the name.
            this.name = name;

            channels = new List<SystemDefinitionChannelResource>();
            Uid = ResXKeys.LogChannelGroup;
        }

        /// <summary>Initializes a new instance of the LogChannelGroup class.</summary>
        /// <param name="node">The LogChannelGroup instance to copy.</param>
        public LogChannelGroup(LogChannelGroup node)
            : base(node)
        {
            // Set the name.
            name = node.name;
            // Copies into a new list so adding or removing channels on the copy leaves the source
            // group unchanged; the channel objects themselves are shared.
            channels = new List<SystemDefinitionChannelResource>(node.channels);
        }

        /// <summary>Initializes a new default instance of the LogChannelGroup class.</summary>
        public LogChannelGroup() : this(DEFAULTNAME) { }

        /// <summary>Returns whether the child node at the specified index is protected from removal.</summary>
        /// <param name="index">Index of the child node about to be removed.</param>
        /// <returns>False always for a LogChannelGroup node.</returns>
        internal override bool CheckRemoveProtection(int index)
        {
            return false;
        }

        /// <summary>Return whether child node types are insertable.</summary>
        /// <param name="index">Value specifying insertion point.</param>
        /// <param name="type">Type of node.</param>
        /// <returns>False always for a LogChannelGroup node.</returns>
        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            return false;
        }

        /// <summary>Adds LogChannel to group</summary>
        public void AddChannel(SystemDefinitionChannelResource channel)
        {
            // Duplicates are not rejected, so the same channel can be added more than once.
            channels.Add(channel);
        }

        /// <summary>Removes LogChannel from group</summary>
        public void RemoveChannel(SystemDefinitionChannelResource channel)
        {
            // Matches on the Channel value rather than on reference, so every entry naming that
            // channel is removed, duplicates included; a null argument throws.
            channels.RemoveAll(x => x.Channel == channel.Channel);
        }
        #endregion methods
        #region properties
        /// <summary> The name attribute. </summary>
        [XmlAttribute]
        [PropertyUIDisplay("LogChannel.Name")]
        public string Name
        {
            get { return name; }
            set
            {
                // Check to see if the value is changing.
                if (name != value)
                {
                    // Set the instance.
                    name = value;

                    // Notify of property change.
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(@"Name"));
                }
            }
        }
        /// <summary>The Channel attribute. </summary>
        [XmlElement(ElementName = "Channel")]
        [PropertyUIDisplay("LogChannelGroup.Channels")]
        public SystemDefinitionChannelResource[] Channels
        {
            get
            {
                // Returns a snapshot array, so changing its elements or length does not alter the
                // group; use AddChannel or RemoveChannel instead.
                return channels.ToArray();
            }
            set
            {
                // Check for a non-null value.
                if (value != null)
                {
                    // A null value is ignored and keeps the current channels, while an empty array
                    // clears them.
                    channels.Clear();
                    channels.AddRange(value);

                    // Notify of property change.
                    OnPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(@"Channels"));
                }
            }
        }
        #endregion
    }
}

/*
 * A data resource that names a system definition channel by its path string alone. It raises a
 * change notification when the path changes, clones by copying the path into a new object, and
 * counts two resources as equal when their paths match.
 */
using System;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.Data
{
    /// <summary>
    /// A channel of the system definition, named by its path (for example "Aliases/Speed" or
    /// "Targets/Controller/User Channel/Speed").
    /// </summary>
    [Serializable]
    public class SystemDefinitionChannelResource : DataResource
    {
        private string channel;

        /// <summary>
        /// This parameterless constructor is what XmlSerializer uses.
        /// </summary>
        public SystemDefinitionChannelResource() : this(string.Empty) { }

        public SystemDefinitionChannelResource(string channelPath)
        {
            // The field is written directly, so construction raises no notification.
            channel = channelPath;
        }

        /// <summary>
        /// A null other throws NullReferenceException.
        /// </summary>
        public SystemDefinitionChannelResource(SystemDefinitionChannelResource other) : this(other.Channel) { }

        [XmlAttribute]
        public string Channel
        {
            get { return channel; }
            set
            {
                if (channel != value)
                {
                    channel = value;
                    OnPropertyChanged("Channel");
                }
            }
        }

        public override object Clone()
        {
            return new SystemDefinitionChannelResource(this);
        }

        public override bool Equals(object obj)
        {
            var other = obj as SystemDefinitionChannelResource;
            // string == compares ordinally, so "aliases/speed" and "Aliases/Speed" are different
            // channels.
            return other != null && other.Channel == Channel;
        }

        public override int GetHashCode()
        {
            // A null channel hashes like an empty string instead of throwing.
            return (Channel ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            // Returns null if Channel was set to null.
            return Channel;
        }
    }
}

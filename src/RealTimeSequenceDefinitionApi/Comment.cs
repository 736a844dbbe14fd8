/*
 * A sequence statement that carries only text. It raises a property-change notification when its
 * text changes, refuses any child at every index, and compares and hashes by its text alone.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// A statement that holds only text for the reader; it emits no code.
    /// </summary>
    public class Comment : Statement, IEquatable<Comment>
    {
        private string text = string.Empty;

        public Comment()
        {
            Uid = Internal.ResXKeys.Comment;
        }

        public Comment(Comment node)
            : base(node)
        {
            // The copy constructor writes the field directly, so no PropertyChanged is raised.
            text = node.Text;
        }

        public Comment(string text)
            : this()
        {
            // This goes through the setter after this() has set the Uid.
            Text = text;
        }

        [XmlAttribute]
        [DefaultValue("")]
        [MultilineString]
        [PropertyUIDisplay("Text")]
        public string Text
        {
            get { return text; }
            set
            {
                // Assigning an equal string raises no notification.
                if (text != value)
                {
                    text = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Text"));
                }
            }
        }

        internal override bool IsChildTypeInsertableAt(int index, Type type)
        {
            // Returning false for every index and type keeps a comment a leaf of the tree.
            return false;
        }

        public bool Equals(Comment other)
        {
            return other != null && Text == other.Text;
        }

        public override bool Equals(Statement other)
        {
            return Equals(other as Comment);
        }

        public override int GetHashCode()
        {
            // A null text hashes like an empty string instead of throwing.
            return (Text ?? string.Empty).GetHashCode();
        }
    }
}

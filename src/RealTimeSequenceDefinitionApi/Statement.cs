using System.ComponentModel;
using System.Xml.Serialization;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Represents a single executable statement within a sequence.
    /// </summary>
    [XmlInclude(typeof(StopTask))]
    [XmlInclude(typeof(AbstractLoop))]
    [XmlInclude(typeof(Block))]
    [XmlInclude(typeof(Expression))]
    [XmlInclude(typeof(IfElse))]
    [XmlInclude(typeof(Multitask))]
    [XmlInclude(typeof(Switch))]
    [XmlInclude(typeof(Yield))]
    [XmlInclude(typeof(Comment))]
    [XmlInclude(typeof(GenerateError))]
    public abstract class Statement : BaseNode, System.IEquatable<Statement>
    {
        /// <summary>
        /// Indicates whether the specified Object is equal to the current
        /// instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns><c>true</c> if the specified Object is equal to the current
        /// instance; otherwise, <c>false</c></returns>
        public override bool Equals(object obj)
        {
            // This routes object equality to the abstract overload that each statement type
            // defines.
            Statement o = obj as Statement;
            if (o == null)
                return false;
            return Equals(o);
        }

        /// <summary>
        /// Indicates whether the specified statement has the same value as the
        /// current statement.
        /// </summary>
        /// <param name="other">The other statement to be compared to the current statement.</param>
        /// <returns><c>true</c> if the specified statement has the same value as the
        /// current statement; otherwise, <c>false</c>.</returns>
        public abstract bool Equals(Statement other);

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A hash code for the current Statement instance.</returns>
        public abstract override int GetHashCode();

        #region IStatement Members

        /// <summary>
        /// Initializes a new instance of the <see cref="Statement"/>
        /// class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected Statement()
        {
            Uid = ResXKeys.Statement;
        }

        /// <summary>
        /// Implicity converts a string to an Expression.
        /// </summary>
        /// <param name="text">The text to convert.</param>
        /// <returns>An Expression.</returns>
        public static implicit operator Statement(string text)
        {
            // Any string can be assigned where a Statement is expected, and it becomes an
            // Expression.
            return new Expression(text);
        }

        /// <summary>
        /// Creates a copy of a Statement node with the same properties as the given Statement node.
        /// </summary>
        /// <param name="node">The Statement node to copy.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected Statement(Statement node)
            : base(node)
        {
        }

        #endregion
    }
}

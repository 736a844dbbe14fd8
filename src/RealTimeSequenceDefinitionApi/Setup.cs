using System.Xml.Serialization;
using NationalInstruments.VeriStand.Internal;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// The "void setup (void)" section.
    /// </summary>
	public class Setup : CodeSection 
	{
        /// <summary>
        /// Initializes a new instance of <see cref="Setup"/>.
        /// </summary>
		public Setup()
		{ 
            // The Uid is a resource key that identifies this node kind; the copy constructor
            // leaves it to the base copy.
            Uid = ResXKeys.Setup;
		}
        /// <summary>
        /// Creates a copy of a setup node with the same properties as the given setup node.
        /// </summary>
        /// <param name="node">The setup node to copy.</param>
		public Setup(Setup node)
			: base(node)
		{ 
		}
	}
}

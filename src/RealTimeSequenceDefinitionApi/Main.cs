using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// The "void main (void)" section.
    /// </summary>
	public class Main : CodeSection 
	{
        /// <summary>
        /// Initializes a new instance of <see cref="Main"/>.
        /// </summary>
		public Main()
		{ 
            // The Uid is a resource key that identifies this node kind; the copy constructor
            // leaves it to the base copy.
            Uid = ResXKeys.Main;
		}
        /// <summary>
        /// Creates a copy of a Main node with the same properties as the given Main node.
        /// </summary>
        /// <param name="node">The Main node to copy.</param>
		public Main(Main node)
			: base(node)
		{ 
		}
	}
}

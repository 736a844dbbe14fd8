// Stand-in for the model manager part of the test system's client API (a host that cannot
// exist here): the parameter values a model takes, and the interface that lists and sets them.
namespace NationalInstruments.VeriStand.ClientAPI
{
    /// <summary>
    /// A model parameter's value: a scalar (Dim null) or a matrix with its dimensions, stored
    /// column-major.
    /// </summary>
    public class DataArray
    {
        public uint[] Dim { get; set; }

        public double[] Value { get; set; }
    }

    public interface IModelManager2
    {
        /// <summary>
        /// The names of the parameters of the models on a target.
        /// </summary>
        Error GetParametersList(string target, out string[] names);
    }
}

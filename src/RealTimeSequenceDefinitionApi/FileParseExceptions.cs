using System;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// A CSV stimulus file that cannot be turned into a sequence.
    /// </summary>
    [Serializable]
    public class SequenceFileParseException : Exception
    {
        public SequenceFileParseException(string message) : base(message) { }
    }

    /// <summary>
    /// A model parameter file that cannot be read.
    /// </summary>
    [Serializable]
    public class ParameterFileParseException : Exception
    {
        public ParameterFileParseException(string message) : base(message) { }

        public ParameterFileParseException(string message, Exception innerException) : base(message, innerException) { }
    }
}

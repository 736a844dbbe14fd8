/*
 * Base for parameter file readers: construction fails with a parse exception when the file does
 * not exist, and subclasses override ExtractData to fill parallel name and value lists.
 */
using System.Collections.Generic;
using System.IO;
using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.StorageInterface
{
    internal abstract class ParameterFileParser
    {
        internal ParameterFileParser(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            if (!fileInfo.Exists)
            {
                throw new ParameterFileParseException(Resources.ParamFileDNE);
            }
        }
        /// <summary>
        /// The base version returns null for both lists.
        /// </summary>
        internal virtual void ExtractData(out List<string> paramNames, out List<string> paramVals)
        {
            paramNames = null;
            paramVals = null;
        }
    }
}

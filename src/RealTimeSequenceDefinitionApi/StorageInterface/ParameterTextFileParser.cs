/*
 * Reads a two-column delimited text file into parallel name and value lists. ExtractData opens a
 * cached CSV reader without a header row. IsCorrectFileFormat walks every record once to validate
 * and count them, and the cached records are then read back by row and column index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LumenWorks.Framework.IO.Csv;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.StorageInterface
{
    internal class ParameterTextFileParser : ParameterFileParser
    {
        private string m_fileName;
        private char m_delimiter;
        /// <summary>
        /// Assigned only inside ExtractData's using block, where IsCorrectFileFormat and
        /// ReadNextRecord read through it.
        /// </summary>
        private CachedCsvReader m_csv;
        private int m_numberOfRecords;

        internal ParameterTextFileParser(string inputFileName, char delim)
            : base(inputFileName)
        {
            this.m_fileName = inputFileName;
            this.m_delimiter = delim;
        }

        internal ParameterTextFileParser(string inputFileName)
            : this(inputFileName, '\t')
        {}

        internal override void ExtractData(out List<string> paramNames, out List<string> paramVals)
        {
            // parse file parameters
            using (var streamReader = File.OpenText(this.m_fileName))
            using (this.m_csv = new CachedCsvReader(streamReader, false, this.m_delimiter))
            {
                // Validation moves the reader past every record; CachedCsvReader keeps them, so
                // they can still be indexed afterwards.
                this.m_numberOfRecords = this.IsCorrectFileFormat();
                paramNames = new List<string>(this.m_numberOfRecords);
                paramVals = new List<string>(this.m_numberOfRecords);
                for (int i = 0; i < this.m_numberOfRecords; i++)
                {
                    paramNames.Add(this.m_csv[i, 0]);
                    paramVals.Add(this.m_csv[i, 1]);
                }
            }
        }

        /// <summary>
        /// Advances a second, raw reader one line per CSV record. It rejects a line without the
        /// delimiter, a line with more than one delimiter (counted in the raw text, quoted or not),
        /// or a record with an empty field. Errors carry 1-based line numbers, a file with no
        /// records throws, and the return value is the record count.
        /// </summary>
        private int IsCorrectFileFormat()
        {
            int index = 0;
            using (StreamReader streamReader = new StreamReader(this.m_fileName))
            {
                while (this.ReadNextRecord())
                {
                    string line = streamReader.ReadLine();
                    if (!line.Contains(this.m_delimiter.ToString()))
                    {
                        streamReader.Dispose();
                        throw new ParameterFileParseException(String.Format(Resources.IncorrectParamFileDelimiter, this.m_delimiter, ++index));
                    }
                    if (line.IndexOf(this.m_delimiter) != line.LastIndexOf(this.m_delimiter))
                    {
                        streamReader.Dispose();
                        throw new ParameterFileParseException(String.Format(Resources.ParamFileTooManyDataFields, ++index));
                    }
                    if (this.m_csv[0] == string.Empty || this.m_csv[1] == string.Empty)
                    {
                        streamReader.Dispose();
                        throw new ParameterFileParseException(String.Format(Resources.ParamFileMissingData, ++index));

                    }
                    index++;
                }
            }
            if (index == 0)
            {
                throw new ParameterFileParseException(Resources.ParamFileNoData);
            }

            return index;
        }

        /// <summary>
        /// A record the CSV reader refuses (too few or too many fields) still counts as a line,
        /// so that the line checks above report it.
        /// </summary>
        private bool ReadNextRecord()
        {
            try
            {
                return this.m_csv.ReadNextRecord();
            }
            catch (MalformedCsvException)
            {
                // Returning true keeps the validation loop going, so the raw line checks still run
                // on the rejected line.
                return true;
            }
        }
    }
}

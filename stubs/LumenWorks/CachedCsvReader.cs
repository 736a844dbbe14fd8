// Stand-in for the LumenWorks CSV reader (CachedCsvReader and its exceptions), which no
// registry here serves. It holds only what SequenceFileParser and ParameterTextFileParser call:
// an optional header row, a delimiter, double-quote quoting ("" inside quotes), trimming of
// unquoted values, skipping of blank lines, a MissingFieldCsvException for a short record, a
// MalformedCsvException for a long one, and a cache of the records read that can be rewound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    public class MalformedCsvException : Exception
    {
        public MalformedCsvException(string message, long currentRecordIndex, int currentFieldIndex, int currentPosition)
            : base(message)
        {
            CurrentRecordIndex = currentRecordIndex;
            CurrentFieldIndex = currentFieldIndex;
            CurrentPosition = currentPosition;
        }

        public long CurrentRecordIndex { get; private set; }

        public int CurrentFieldIndex { get; private set; }

        /// <summary>
        /// The position in the file where the record starts.
        /// </summary>
        public int CurrentPosition { get; private set; }
    }

    public class MissingFieldCsvException : MalformedCsvException
    {
        public MissingFieldCsvException(long currentRecordIndex, int currentFieldIndex, int currentPosition)
            : base("The CSV record " + currentRecordIndex + " has no field " + currentFieldIndex + ".",
                   currentRecordIndex, currentFieldIndex, currentPosition)
        {
        }
    }

    public class CachedCsvReader : IDisposable
    {
        private readonly TextReader reader;
        private readonly bool hasHeaders;
        private readonly char delimiter;
        private readonly List<string[]> records = new List<string[]>();
        private List<KeyValuePair<int, string[]>> rows;
        private string[] headers;
        private int nextRow;
        private long currentRecordIndex = -1;

        public CachedCsvReader(TextReader reader, bool hasHeaders) : this(reader, hasHeaders, ',') { }

        public CachedCsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            this.reader = reader;
            this.hasHeaders = hasHeaders;
            this.delimiter = delimiter;
        }

        /// <summary>
        /// The number of fields of a record: the header's, else the first record's. Throws
        /// ArgumentException when two headers have the same name (ignoring case).
        /// </summary>
        public int FieldCount
        {
            get
            {
                ReadRows();
                return headers.Length;
            }
        }

        /// <summary>
        /// The index of the current record, counted from 0; -1 before the first.
        /// </summary>
        public long CurrentRecordIndex
        {
            get { return currentRecordIndex; }
        }

        public string this[int field]
        {
            get { return records[(int)currentRecordIndex][field]; }
        }

        public string this[int record, int field]
        {
            get { return records[record][field]; }
        }

        public string[] GetFieldHeaders()
        {
            ReadRows();
            return hasHeaders ? (string[])headers.Clone() : new string[0];
        }

        public bool ReadNextRecord()
        {
            ReadRows();
            if (currentRecordIndex + 1 >= records.Count)
            {
                if (nextRow >= rows.Count)
                {
                    return false;
                }
                int position = rows[nextRow].Key;
                string[] fields = rows[nextRow++].Value;
                if (fields.Length < headers.Length)
                {
                    throw new MissingFieldCsvException(records.Count, fields.Length, position);
                }
                if (fields.Length > headers.Length)
                {
                    throw new MalformedCsvException("The CSV record " + records.Count + " has too many fields.",
                        records.Count, headers.Length, position);
                }
                records.Add(fields);
            }
            currentRecordIndex++;
            return true;
        }

        public virtual void ReadToEnd()
        {
            while (ReadNextRecord())
            {
            }
        }

        /// <summary>
        /// Goes back before the first record; the records read so far are read again from the cache.
        /// </summary>
        public void MoveToStart()
        {
            currentRecordIndex = -1;
        }

        public void Dispose()
        {
            reader.Dispose();
        }

        private void ReadRows()
        {
            if (rows != null)
            {
                return;
            }
            rows = Split(reader.ReadToEnd());
            if (hasHeaders && rows.Count > 0)
            {
                headers = rows[0].Value;
                rows.RemoveAt(0);
                var duplicate = headers.GroupBy(h => h, StringComparer.CurrentCultureIgnoreCase).FirstOrDefault(g => g.Count() > 1);
                if (duplicate != null)
                {
                    throw new ArgumentException("The header " + duplicate.Key + " appears more than once.");
                }
            }
            else
            {
                headers = rows.Count > 0 ? new string[rows[0].Value.Length] : new string[0];
            }
        }

        /// <summary>
        /// The non-blank rows of the text, each with the position where it starts.
        /// </summary>
        private List<KeyValuePair<int, string[]>> Split(string text)
        {
            var result = new List<KeyValuePair<int, string[]>>();
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, wasQuoted = false, blank = true;
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\n';
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                    continue;
                }
                if (c == '"' && field.ToString().Trim().Length == 0)
                {
                    quoted = wasQuoted = true;
                    blank = false;
                    field.Clear();
                }
                else if (c == delimiter || c == '\n' || c == '\r')
                {
                    fields.Add(wasQuoted ? field.ToString() : field.ToString().Trim());
                    field.Clear();
                    wasQuoted = false;
                    if (c == delimiter)
                    {
                        blank = false;
                        continue;
                    }
                    if (!blank)
                    {
                        result.Add(new KeyValuePair<int, string[]>(start, fields.ToArray()));
                    }
                    fields.Clear();
                    blank = true;
                    start = i + 1;
                }
                else
                {
                    field.Append(c);
                    blank &= char.IsWhiteSpace(c);
                }
            }
            return result;
        }
    }
}

using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NationalInstruments.VeriStand.Data;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// Dataspace objects to store all the global variables.
    /// </summary>
    internal class GlobalDataSpace
    {
        #region Class Variables

        // A list of DataSpaces, indexed by offset.
        private readonly Dictionary<long, DataSpace> dataSpaces;

        // A list of DefaultVariableValues, indexed by offset.
        private readonly Dictionary<long, Dictionary<string, DataValue>> defaultVariableValues;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalDataSpace"/> class.
        /// </summary>
        internal GlobalDataSpace()
        {
            dataSpaces = new Dictionary<long, DataSpace>();
            defaultVariableValues = new Dictionary<long, Dictionary<string, DataValue>>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the individual dataspaces.
        /// </summary>
        internal Dictionary<long, DataSpace> DataSpaces
        {
            // Returns a shallow copy, so callers can enumerate or look up without holding the
            // lock, but the DataSpace objects themselves are shared.
            get { return new Dictionary<long, DataSpace>(dataSpaces); }
        }

        /// <summary>
        /// Gets the total size of the dataspace.
        /// </summary>
        internal long TotalSize
        {
            get
            {
                lock (dataSpaces)
                {
                    // Sum over every dataspace, including ones created for sequences whose code
                    // never ran; zero when no dataspace was added.
                    return dataSpaces.Sum(kvp => kvp.Value.TotalSize);
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            var result = string.Empty;

            lock (dataSpaces)
            {
                foreach (var dataSpace in dataSpaces.Values)
                {
                    // Concatenates in dictionary enumeration order, which matches insertion order
                    // only while no entry has been removed.
                    result += dataSpace;
                }
            }

            return result;
        }

        /// <summary>
        /// Finds all dataspaces in the index associated with filePath.
        /// </summary>
        /// <param name="filePath">Path for subsequence associated with dataspaces.</param>
        /// <returns>List of dataspace objects associated with the given filePath.</returns>
        internal List<DataSpace> FindDataspaces(string filePath)
        {
            var result = new List<DataSpace>();
            lock (dataSpaces)
            {
                foreach (var dataspace in dataSpaces.Values)
                {
                    if (dataspace.FilePath == filePath)
                    {
                        result.Add(dataspace);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each id gets exactly one dataspace and one default-value table; a repeated id throws
        /// from Dictionary.Add before either is stored, because the dataspace add comes first.
        /// </summary>
        internal void AddDataSpace(long id, List<DataSpaceIndexEntry> returnType)
        {
            lock (dataSpaces)
            {
                dataSpaces.Add(id, new DataSpace(returnType));
                defaultVariableValues.Add(id, new Dictionary<string, DataValue>());
            }
        }

        internal long CreateVariable(long id, DataType type, string name, long size, long flags, DataValue defaultValue)
        {
            lock (dataSpaces)
            {
                // Default values are keyed by name, so a second variable with the same name in one
                // dataspace throws here and nothing is added to the dataspace.
                defaultVariableValues[id].Add(name, defaultValue);

                // Ordinary variables carry no channel indices, so data and fault index are both
                // zero.
                return dataSpaces[id].CreateVariable(new DataSpaceIndexEntry(type, name, size, flags, 0, 0));
            }
        }

        /// <summary>
        /// Channel variables get no entry in the default table, so GenerateDefaultsBinary leaves
        /// their bytes zero.
        /// </summary>
        internal long CreateEuChannelVariable(long id, DataType type, string name, long size, long flags, long dataIndex, long faultIndex)
        {
            lock (dataSpaces)
            {
                return dataSpaces[id]
                    .CreateVariable(new DataSpaceIndexEntry(type, name, size, flags, dataIndex, faultIndex));
            }
        }

        internal long RequestExistingVariable(long id, string name, out DataSpaceIndexEntry info)
        {
            lock (dataSpaces)
            {
                return dataSpaces[id].RequestExistingIndex(name, out info);
            }
        }

        /// <summary>
        /// The default value is accepted but not recorded, so temp variables also start as zero
        /// bytes in the defaults image.
        /// </summary>
        internal long RequestTempVariable(out string name, long id, DataType type, long size, long flags, DataValue defaultValue)
        {
            lock (dataSpaces)
            {
                return dataSpaces[id].RequestTempVariable(out name, type, size, flags);
            }
        }

        /// <summary>
        /// Completes building the global dataspace and writes it to a stream for execution.
        /// </summary>
        /// <param name="sequenceParameterSpaceLocations">Topology analyzer parameter space locations.</param>
        /// <param name="result">Stream being written to.</param>
        internal void GenerateBinary(List<DataSpace> sequenceParameterSpaceLocations, ref Stream result)
        {
            lock (dataSpaces)
            {
                foreach (var dataSpace in dataSpaces.Values)
                {
                    // Parameter lists of every sequence sharing this file path are packed back to
                    // back; for two sequences with parameter sizes 16 and 24, the offsets are 0
                    // and 16.
                    var tempOffset = 0L;
                    foreach (DataSpace seqSpace in
                        sequenceParameterSpaceLocations.Where(elem => elem.FilePath == dataSpace.FilePath))
                    {
                        dataSpace.MoveParameterlistsTo(tempOffset, seqSpace);
                        tempOffset += seqSpace.ParameterSpaceSize;
                    }

                    var instape = dataSpace.FileTable;
                    // Each count and length is written as an 8-byte value by the StreamExtension
                    // overload, keeping the stream 8-byte aligned for CompiledInstance.
                    result.Write(instape.Length);
                    foreach (var file in instape)
                    {
                        result.Write(file.Name.Length);
                        // The byte count written next to the name is the character count, which
                        // matches the bytes only when Encoding.Default maps each character to one
                        // byte.
                        var buffer = System.Text.Encoding.Default.GetBytes(file.Name);
                        result.Write(buffer, 0, buffer.Length);
                        result.Write(file.Offset);
                    }

                    // Write the static data
                    result.Write(dataSpace.TotalSize);
                    result.Write(dataSpace.StaticSize);
                    result.Write(dataSpace.ConstantSize);
                    result.Write(dataSpace.TempSize);

                    // Write the variable indices
                    var indices = dataSpace.StaticIndex;
                    result.Write(indices.Length);
                    foreach (var st in indices)
                    {
                        st.GenerateBinary(ref result);
                    }
                }
            }
        }

        internal void GenerateDefaultsBinary(ref Stream result)
        {
            lock (dataSpaces)
            {
                foreach (var dataSpace in dataSpaces.Values)
                {
                    var backing = new byte[dataSpace.TotalSize];
                    // Recovers the id by reference search, so this is a linear scan per dataspace;
                    // it requires every dataspace instance to be stored under a single id.
                    var defaultValues = defaultVariableValues[dataSpaces.First(kvp => kvp.Value == dataSpace).Key];

                    foreach (var entry in dataSpace.StaticIndex)
                    {
                        DataValue data;
                        if (defaultValues.TryGetValue(entry.Name, out data))
                        {
                            if (entry.Type != data.Type)
                            {
                                // A default whose type differs from its declared entry aborts the
                                // whole defaults image instead of writing mismatched bytes.
                                throw new VeriStandException(string.Format(CultureInfo.CurrentCulture, "Expected type '{0}', but instead found '{1}' when processing default value of variable named '{2}'", entry.Type, data.Type, entry.Name));
                            }

                            var datatype = (int)data.Type;
                            // Type codes below 3 are treated as scalars and written Size times at
                            // stride Size; any other code is written once at the entry offset.
                            if (datatype < 3)
                            {
                                for (var j = 0; j < entry.Size; ++j)
                                {
                                    data.ConvertToBytes(backing, (int)(entry.Offset + (entry.Size * j)));
                                }
                            }
                            else // array
                            {
                                data.ConvertToBytes(backing, (int)entry.Offset);
                            }
                        }
                    }

                    // The image is exactly TotalSize bytes per dataspace, so variables without a
                    // default stay zero.
                    result.Write(backing, 0, backing.Length);
                }
            }
        }
        #endregion
    }
}

/*
 * Holds one DataSpace per sequence index, keyed by that index, and routes variable creation,
 * lookup and temporary requests to the dataspace of the given sequence. The compiler adds
 * dataspaces for indices 0, 1, 2 and so on in order before compiling any sequence, and the range
 * checks compare the dictionary count with the id on the assumption that keys run contiguously
 * from zero. Serialization writes a default image of each dataspace first, then the instance list
 * chosen by the caller.
 */
namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
	using NationalInstruments.VeriStand.Data;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	#region GlobalDataSpace

	internal class GlobalDataSpace
	{
		/// <summary>
		/// Keyed by sequence index; ToString and GenerateDefaultsBinary walk keys 0 to Count-1, so
		/// a gap in the keys would raise KeyNotFoundException.
		/// </summary>
		internal Dictionary<long, DataSpace> DataSpaces;

		internal GlobalDataSpace()
		{
			DataSpaces = new Dictionary<long, DataSpace>();

		}

		internal void AddDataSpace(long sequenceId, ReturnDeclaration returnType)
		{
			// Each sequence index may own only one dataspace; a second add throws rather than
			// replacing the first.
			if (DataSpaces.ContainsKey(sequenceId))
				throw new InvalidOperationException("Attempted to create duplicate dataspace");

			DataSpaces.Add(sequenceId, new DataSpace(returnType));
		}

		internal long CreateVariable(long sequenceId, DataType type, string name, long size, long flags, DataValue defaultvalue)
		{
			// Count > id is the range check: with three dataspaces, ids 0 to 2 pass and 3 throws;
			// a negative id passes this test and fails at the dictionary lookup instead.
			if (DataSpaces.Count > sequenceId)
				return DataSpaces[sequenceId].CreateVariable(type, name, size, flags, defaultvalue);
			else
				throw new ArgumentOutOfRangeException("sequenceId", "Attempted to create variable in non-existent dataspace");
		}

		internal long CreateEuChannelVariable(long sequenceId, DataType type, string name, long size, long flags, long dataIndex, long faultIndex)
		{
			if(DataSpaces.Count > sequenceId)
				return DataSpaces[sequenceId].CreateEuChannelVariable(type, name, size, flags, dataIndex, faultIndex);
			else
				throw new ArgumentOutOfRangeException("sequenceId", "Attempted to create variable in non-existent dataspace");
		}

		internal long RequestExistingVariable(long sequenceId, string name, out DataSpaceIndexEntry info)
		{
			if (DataSpaces.Count > sequenceId)
				return DataSpaces[sequenceId].RequestExistingVariable(name, out info);
			else
				throw new ArgumentException("Attempted to access variable in non-existent dataspace", "sequenceId");
		}

		internal long RequestTempVariable(out string name, long dataspace, DataType type, long size, long flags, DataValue defaultvalue)
		{
			if (DataSpaces.Count > dataspace)
				return DataSpaces[dataspace].RequestTempVariable(out name, type, size, flags, defaultvalue);
			else
				throw new ArgumentException("Attempted to create temporary variable in non-existent dataspace", "dataspace");
		}

		/// <inheritdoc />
		public override string ToString()
		{
			string description = string.Empty;
			description += "\r\nDataSpaces:\r\n";

			for (int i = 0; i < DataSpaces.Count; i++)
			{
				description += "DataSpace " + i + "\r\n" + DataSpaces[i] + "\r\n";
			}

			return description;
		}

		private static string GetBorderString(int numberOfElements)
		{
			string res = "+";
			for (int i = 0; i < numberOfElements; i++)
			{
				res += "----+";
			}

			res += "\r\n";
			return res;
		}

		internal void GenerateDefaultsBinary(ref System.IO.Stream result)
		{
			for (int i = 0; i < DataSpaces.Count; i++)
			{
				// Slot 0 gets the defaults of a fresh dataspace built from an empty
				// ReturnDeclaration, not those of the top-level sequence's own dataspace; every
				// other slot is serialized as built.
				if (i == 0)
				{
					// use new DataSpace to construct the default for ds0
					SerializeDataspace(new DataSpace(new ReturnDeclaration()), ref result);
				}
				else
				{
					SerializeDataspace(i, ref result);
				}
			}
		}

		internal void GenerateBinary(long[] DataspaceList, ref System.IO.Stream result)
		{
			// The count comes first, then one serialized dataspace per listed id; an id listed
			// more than once is written each time.
			result.Write(DataspaceList.Length);

			foreach(long ds in DataspaceList)
			{
				SerializeDataspace(ds, ref result);
			}
		}

		internal static void SerializeDataspace(DataSpace ds, ref System.IO.Stream result)
		{
			// Layout: entry count, then five 8-byte values per entry (type, offset, size, flags,
			// fault index), then the data size, then default values in index order.
			result.Write(ds.index.LongCount());
			foreach (DataSpaceIndexEntry entry in ds.index)
			{
				result.Write((int)entry.type);
				result.Write(entry.offset);
				result.Write(entry.size);
				result.Write(entry.flags);
				result.Write(entry.faultIndex);
			}

			result.Write(ds.datasize);

			// Reference entries take 24 bytes of 0xff, end-user channel entries write nothing
			// here, and all others write their default padded to an 8-byte boundary.
			foreach (DataSpaceIndexEntry entry in ds.index)
			{
				// Entries with the reference flag get a fixed 24-byte fill instead of their default
				// value; ParameterDeclaration sets this bit for by-reference and array parameters.
				if ((entry.flags & Compiler.FlagReference) != 0L)
				{
					result.Write(new byte[] { 0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff },0,24);
				}
				else if ((entry.flags & Compiler.FlagEuChannel) == 0L)
				{
					entry.defaultValue.CopyToStream(ref result);
					// Example: a 5-byte default gives 8 - 5 = 3 padding bytes, while an 8-byte
					// default gives 8, which the check below skips.
					long padding = 8 - entry.defaultValue.Size % 8;
					if (padding != 8)
					{
						byte[] paddingBytes = new byte[padding];
						result.Write(paddingBytes, 0, paddingBytes.Length);
					}
				}
			}
		}

		internal void SerializeDataspace(long dsId, ref System.IO.Stream result)
		{
			// An id with no dataspace throws KeyNotFoundException here.
			SerializeDataspace(DataSpaces[dsId],ref result);
		}
	}

	#endregion GlobalDataSpace

}

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using NationalInstruments.VeriStand.Data;

    /// <summary>
    /// One variable of a data space: its type (the element type for an array), where its data
    /// lies, its size in bytes, its flags and its default value. For a channel the offset holds
    /// the channel's data index.
    /// </summary>
    internal class DataSpaceIndexEntry
    {
        internal const long IS_REF_PARAM = Compiler.FlagReference;
        internal const long IS_ARRAY = Compiler.FlagArray;
        internal const long IS_CONTROL = Compiler.FlagEuChannel;

        internal string name;
        internal DataType type;
        internal long offset;
        internal long size;
        internal long flags;
        internal long faultIndex;
        internal DataValue defaultValue;

        internal DataSpaceIndexEntry(string name, DataType type, long offset, long size, long flags, DataValue defaultValue)
        {
            this.name = name;
            this.type = type;
            this.offset = offset;
            this.size = size;
            this.flags = flags;
            this.faultIndex = -1;
            this.defaultValue = defaultValue;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} offset {2} size {3} flags 0x{4:X} fault {5}",
                type, name, offset, size, flags, faultIndex);
        }
    }

    /// <summary>
    /// The variables of one sequence, in slot order, and the layout of their data. Slot 0 is
    /// reserved and slot 1 is the return value; the sequence's own variables follow. A reference
    /// takes 24 bytes of data, a channel none, and every other variable its default value's size
    /// rounded up to 8 bytes.
    /// </summary>
    internal class DataSpace
    {
        private const long ReferenceSize = 24;
        private readonly List<DataSpaceIndexEntry> entries = new List<DataSpaceIndexEntry>();
        private readonly Dictionary<string, long> slots = new Dictionary<string, long>();
        private long tempCount;

        internal long datasize;

        internal DataSpace(ReturnDeclaration returnType)
        {
            CreateVariable(DataType.Void, "$__RESERVED__$", 0, 0, new VoidValue());
            CreateVariable(returnType.DataType, returnType.Identifier, returnType.DefaultValue.Size, 0, returnType.DefaultValue);
        }

        internal IEnumerable<DataSpaceIndexEntry> index
        {
            get { return entries; }
        }

        internal long CreateVariable(DataType type, string name, long size, long flags, DataValue defaultValue)
        {
            long room = (flags & Compiler.FlagReference) != 0 ? ReferenceSize : (size + 7) / 8 * 8;
            var entry = new DataSpaceIndexEntry(name, type, datasize, size, flags, defaultValue);
            Add(entry);
            datasize += room;
            return slots[name];
        }

        internal long CreateEuChannelVariable(DataType type, string name, long size, long flags, long dataIndex, long faultIndex)
        {
            var entry = new DataSpaceIndexEntry(name, type, dataIndex, size, flags, null) { faultIndex = faultIndex };
            Add(entry);
            return slots[name];
        }

        /// <summary>
        /// The slot of a variable; throws ArgumentException for a name this data space lacks.
        /// </summary>
        internal long RequestExistingVariable(string name, out DataSpaceIndexEntry entry)
        {
            long slot;
            if (name == null || !slots.TryGetValue(name, out slot))
            {
                throw new ArgumentException("The variable " + name + " is not declared.", "name");
            }
            entry = entries[(int)slot];
            return slot;
        }

        /// <summary>
        /// A new variable under a generated name that no identifier can take.
        /// </summary>
        internal long RequestTempVariable(out string name, DataType type, long size, long flags, DataValue defaultValue)
        {
            name = string.Format(CultureInfo.InvariantCulture, "$__TEMP_{0}__$", tempCount++);
            return CreateVariable(type, name, size, flags, defaultValue);
        }

        private void Add(DataSpaceIndexEntry entry)
        {
            if (entry.name == null || slots.ContainsKey(entry.name))
            {
                // Callers use this text as a format string with the name as {0}.
                throw new ArgumentException("The variable {0} is already declared.");
            }
            slots.Add(entry.name, entries.Count);
            entries.Add(entry);
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            for (int i = 0; i < entries.Count; i++)
            {
                text.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}\r\n", i, entries[i]);
            }
            return text.AppendFormat(CultureInfo.InvariantCulture, "Data size: {0}\r\n", datasize).ToString();
        }
    }
}

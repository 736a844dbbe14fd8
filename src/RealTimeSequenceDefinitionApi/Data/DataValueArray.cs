/*
 * Array values of the value model. DataValueArray gives element-wise comparison with a scalar and
 * a factory by element type. DataValueArray<T> works on an untyped Items view of a concrete .NET
 * array to give size, raw bytes, cloning, equality and text, and each concrete class exposes that
 * array as Value. ImportedDoubleValueArray keeps its elements in a separate text file. Around
 * saving, OnSerializing stores the elements aside and OnSerialized puts them back, so the two must
 * be called as a pair; OnDeserialized fills the elements after loading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.Data
{
    /// <summary>
    /// An array of scalars of one type. Its Type is the array code and ChildType the element type;
    /// its data is the elements one after another.
    /// </summary>
    [Serializable]
    public abstract class DataValueArray : DataValue
    {
        /// <summary>
        /// Every array reports the one array code; the element type is given by ChildType.
        /// </summary>
        public override DataType Type { get { return DataType.Array; } }

        [XmlIgnore]
        public abstract DataType ChildType { get; }

        public abstract IEnumerable<ScalarDataValue> GetValues();

        public bool IsLessThanOrEqualTo(ScalarDataValue value)
        {
            // All returns true on an empty sequence, so an empty array is both less than or equal
            // to and greater than or equal to any value. CompareTo lets elements and value differ
            // in type.
            return GetValues().All(x => x.CompareTo(value) <= 0);
        }

        public bool IsGreaterThanOrEqualTo(ScalarDataValue value)
        {
            return GetValues().All(x => x.CompareTo(value) >= 0);
        }

        /// <summary>
        /// A new, empty array of the given element type.
        /// </summary>
        public static DataValueArray GetDataValueArrayOfType(DataType childType)
        {
            // Void and the array code are not element types, so they fall to the default case and
            // throw.
            switch (childType)
            {
                case DataType.Boolean: return new BooleanValueArray();
                case DataType.I32: return new I32ValueArray();
                case DataType.U32: return new U32ValueArray();
                case DataType.I64: return new I64ValueArray();
                case DataType.U64: return new U64ValueArray();
                case DataType.DBL: return new DoubleValueArray();
                default: throw new ArgumentException("No array of element type " + childType, "childType");
            }
        }
    }

    [Serializable]
    public abstract class DataValueArray<T> : DataValueArray where T : ScalarDataValue, new()
    {
        /// <summary>
        /// The elements, as an array of the element's .NET type.
        /// </summary>
        internal abstract System.Array Items { get; set; }

        /// <summary>
        /// A throwaway element is made only to read its Type, which the new() constraint allows.
        /// </summary>
        public override DataType ChildType { get { return new T().Type; } }

        /// <summary>
        /// This is the byte size of the whole array, for example 12 for an int[3].
        /// Buffer.ByteLength throws ArgumentNullException when Items is null.
        /// </summary>
        public override long Size { get { return Buffer.ByteLength(Items); } }

        public override IEnumerable<ScalarDataValue> GetValues()
        {
            foreach (object item in Items)
            {
                T value = new T();
                // The setter unboxes to T's struct type, which works because each concrete array's
                // element type matches its scalar class.
                value.ValueObject = item;
                // The elements are wrapped lazily, one new scalar for each as the sequence is
                // enumerated.
                yield return value;
            }
        }

        internal override byte[] GetBytes()
        {
            byte[] bytes = new byte[Size];
            Buffer.BlockCopy(Items, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public override object Clone()
        {
            var copy = (DataValueArray<T>)MemberwiseClone();
            // The elements are structs, so a shallow copy of the array is enough to make the copy
            // independent of the original.
            copy.Items = (System.Array)Items.Clone();
            return copy;
        }

        internal override bool ValueEquals(DataValue other)
        {
            // The lengths, the order and every boxed element must match. The cast holds because
            // the base Equals has already checked the runtime type.
            return Items.Cast<object>().SequenceEqual(((DataValueArray<T>)other).Items.Cast<object>());
        }

        public override string ToString()
        {
            // For example, an I32ValueArray holding {1, 2} gives "[1, 2]".
            return "[" + string.Join(", ", GetValues()) + "]";
        }
    }

    [Serializable]
    public class BooleanValueArray : DataValueArray<BooleanValue>
    {
        /// <summary>
        /// The default is an empty array rather than null, so Size, GetBytes and GetValues work on
        /// a new array.
        /// </summary>
        public BooleanValueArray() : this(new bool[0]) { }
        public BooleanValueArray(bool[] value) { Value = value; }
        public bool[] Value { get; set; }
        /// <summary>
        /// Setting Items to an array of another element type throws InvalidCastException.
        /// </summary>
        internal override System.Array Items { get { return Value; } set { Value = (bool[])value; } }
    }

    [Serializable]
    public class I32ValueArray : DataValueArray<I32Value>
    {
        public I32ValueArray() : this(new int[0]) { }
        public I32ValueArray(int[] value) { Value = value; }
        public int[] Value { get; set; }
        internal override System.Array Items { get { return Value; } set { Value = (int[])value; } }
    }

    [Serializable]
    public class U32ValueArray : DataValueArray<U32Value>
    {
        public U32ValueArray() : this(new uint[0]) { }
        public U32ValueArray(uint[] value) { Value = value; }
        public uint[] Value { get; set; }
        internal override System.Array Items { get { return Value; } set { Value = (uint[])value; } }
    }

    [Serializable]
    public class I64ValueArray : DataValueArray<I64Value>
    {
        public I64ValueArray() : this(new long[0]) { }
        public I64ValueArray(long[] value) { Value = value; }
        public long[] Value { get; set; }
        internal override System.Array Items { get { return Value; } set { Value = (long[])value; } }
    }

    [Serializable]
    public class U64ValueArray : DataValueArray<U64Value>
    {
        public U64ValueArray() : this(new ulong[0]) { }
        public U64ValueArray(ulong[] value) { Value = value; }
        public ulong[] Value { get; set; }
        internal override System.Array Items { get { return Value; } set { Value = (ulong[])value; } }
    }

    [Serializable]
    public class DoubleValueArray : DataValueArray<DoubleValue>
    {
        public DoubleValueArray() : this(new double[0]) { }
        public DoubleValueArray(double[] value) { Value = value; }
        public double[] Value { get; set; }
        internal override System.Array Items { get { return Value; } set { Value = (double[])value; } }
    }

    /// <summary>
    /// A double array whose elements live in a separate text file (numbers separated by white
    /// space, commas or semicolons). The sequence file keeps only the file's path, relative to
    /// the sequence's folder; the elements are read when the sequence is loaded.
    /// </summary>
    [Serializable]
    public class ImportedDoubleValueArray : DoubleValueArray
    {
        /// <summary>
        /// Holds the elements while Value is null during a save.
        /// </summary>
        private double[] savedValue;

        [XmlAttribute]
        public string FilePath { get; set; }

        public void OnDeserialized(string rootFilePath)
        {
            string fullPath;
            NationalInstruments.VeriStand.Internal.DirectoryUtilities.TryGetFullPath(FilePath, Path.GetDirectoryName(rootFilePath), out fullPath);
            FilePath = fullPath;
            // Empty entries are dropped, so "1, 2;3\n" gives {1, 2, 3}. Any token that is not a
            // number in the invariant format throws FormatException.
            Value = File.ReadAllText(FilePath)
                .Split(new[] { ' ', '\t', '\r', '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        }

        public void OnSerializing(string rootFilePath)
        {
            savedValue = Value;
            // With Value null, only FilePath is written; the elements stay out of the sequence
            // file.
            Value = null;
            FilePath = NationalInstruments.VeriStand.Internal.DirectoryUtilities.GetSymbolicPath(FilePath, Path.GetDirectoryName(rootFilePath), NationalInstruments.VeriStand.Internal.SpecialDirectories.ExecutableStartupPath);
        }

        public void OnSerialized(string rootFilePath)
        {
            string fullPath;
            NationalInstruments.VeriStand.Internal.DirectoryUtilities.TryGetFullPath(FilePath, Path.GetDirectoryName(rootFilePath), out fullPath);
            FilePath = fullPath;
            // Without a prior OnSerializing, savedValue is null and Value becomes null.
            Value = savedValue;
        }
    }
}

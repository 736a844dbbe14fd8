/*
 * Defines the value model used by sequences: a DataType code for each kind of value, DataResource
 * as the common base of constants and channels with change notification, and DataValue with its
 * scalar subclasses. Each scalar stores one .NET struct, reports its byte size through
 * Buffer.ByteLength and writes its raw bytes into a stream. Values compare by runtime type, units
 * and value. The static factories turn a DataType into a scalar with its default value, and an
 * integer literal into the narrowest integer type that holds it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Xml.Serialization;

namespace NationalInstruments.VeriStand.Data
{
    /// <summary>
    /// The types of the value model. The numeric types are declared from the narrowest to the
    /// widest, because expression typing picks the wider operand by comparing these values.
    /// One array code stands under the names Cluster, Array and ValueArray, and the integer types
    /// also go by their .NET names.
    /// </summary>
    public enum DataType
    {
        Void = 0,
        Boolean = 1,
        I32 = 2,
        U32 = 3,
        I64 = 4,
        U64 = 5,
        DBL = 6,
        Cluster = 7,
        /// <summary>
        /// Array and ValueArray share Cluster's value 7, so a switch or a comparison can't tell
        /// which of the three names was used.
        /// </summary>
        Array = Cluster,
        ValueArray = Cluster,
        /// <summary>
        /// The .NET-style names share the values of I32, U32, I64 and U64, so Int32 == I32 holds.
        /// </summary>
        Int32 = I32,
        UInt32 = U32,
        Int64 = I64,
        UInt64 = U64,
    }

    /// <summary>
    /// Anything a value can be taken from: a constant value or a channel.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(VoidValue)), XmlInclude(typeof(BooleanValue)), XmlInclude(typeof(I32Value)),
     XmlInclude(typeof(U32Value)), XmlInclude(typeof(I64Value)), XmlInclude(typeof(U64Value)),
     XmlInclude(typeof(DoubleValue)), XmlInclude(typeof(BooleanValueArray)), XmlInclude(typeof(I32ValueArray)),
     XmlInclude(typeof(U32ValueArray)), XmlInclude(typeof(I64ValueArray)), XmlInclude(typeof(U64ValueArray)),
     XmlInclude(typeof(DoubleValueArray)), XmlInclude(typeof(ImportedDoubleValueArray)),
     XmlInclude(typeof(SystemDefinitionChannelResource))]
    public abstract class DataResource : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// The attribute applies to the event's backing field, so the subscribers are left out when
        /// a value is binary-serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers this does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public abstract object Clone();
    }

    /// <summary>
    /// A typed constant value with units. Size is the number of bytes its data takes in a data
    /// space image, and CopyToStream writes those bytes, little endian.
    /// </summary>
    [Serializable]
    public abstract class DataValue : DataResource
    {
        private string units = string.Empty;

        [XmlAttribute]
        public string Units
        {
            get { return units; }
            set
            {
                // Assigning equal units raises no notification.
                if (units != value)
                {
                    units = value;
                    OnPropertyChanged("Units");
                }
            }
        }

        /// <summary>
        /// Type and Size are computed from the subclass, so they are kept out of the XML.
        /// </summary>
        [XmlIgnore]
        public abstract DataType Type { get; }

        [XmlIgnore]
        public abstract long Size { get; }

        internal abstract byte[] GetBytes();

        /// <summary>
        /// The bytes are written at the stream's current position, which advances by
        /// GetBytes().Length.
        /// </summary>
        public void CopyToStream(ref Stream stream)
        {
            byte[] bytes = GetBytes();
            stream.Write(bytes, 0, bytes.Length);
        }

        public override object Clone()
        {
            // MemberwiseClone copies every field, including the event's backing field, so the
            // clone keeps the original's PropertyChanged subscribers.
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            DataValue other = obj as DataValue;
            // The runtime type must be exactly the same, so I32Value(1) and I64Value(1) are
            // unequal even though CompareTo gives 0 for them; the units must also match.
            return other != null && other.GetType() == GetType() && other.Units == Units && ValueEquals(other);
        }

        public override int GetHashCode()
        {
            // The value is left out here; ScalarDataValue<T> mixes it in.
            return GetType().GetHashCode() ^ (Units ?? string.Empty).GetHashCode();
        }

        internal abstract bool ValueEquals(DataValue other);

        /// <summary>
        /// A new scalar of the given type holding its default value.
        /// </summary>
        public static DataValue GetDataValueOfType(DataType type)
        {
            // Only scalar codes are accepted: DataType.Array (7) falls to the default case and
            // throws.
            switch (type)
            {
                case DataType.Void: return new VoidValue();
                case DataType.Boolean: return new BooleanValue();
                case DataType.I32: return new I32Value();
                case DataType.U32: return new U32Value();
                case DataType.I64: return new I64Value();
                case DataType.U64: return new U64Value();
                case DataType.DBL: return new DoubleValue();
                default: throw new ArgumentException("No scalar value of type " + type, "type");
            }
        }

        /// <summary>
        /// The value of an unsigned decimal integer literal in the narrowest of I32, U32, I64 and
        /// U64 that holds it.
        /// </summary>
        public static DataValue ToBestInt(string text)
        {
            // NumberStyles.None allows digits only, so "-1", " 1" or "1.5" throws FormatException.
            // BigInteger is used so that literals above ulong.MaxValue can be parsed and reported.
            BigInteger value = BigInteger.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture);
            // For example, "2147483647" gives an I32Value, "2147483648" a U32Value, and
            // "4294967296" an I64Value.
            if (value <= int.MaxValue) return new I32Value((int)value);
            if (value <= uint.MaxValue) return new U32Value((uint)value);
            if (value <= long.MaxValue) return new I64Value((long)value);
            if (value <= ulong.MaxValue) return new U64Value((ulong)value);
            // Only a literal above ulong.MaxValue gets this far.
            throw new OverflowException("The integer " + text + " is too large.");
        }
    }

    [Serializable]
    public class VoidValue : DataValue
    {
        public override DataType Type { get { return DataType.Void; } }

        /// <summary>
        /// A void value takes no bytes in a data space image.
        /// </summary>
        public override long Size { get { return 0; } }

        internal override byte[] GetBytes() { return new byte[0]; }

        /// <summary>
        /// The base Equals has already matched type and units, so any two void values with the same
        /// units are equal.
        /// </summary>
        internal override bool ValueEquals(DataValue other) { return true; }
    }

    /// <summary>
    /// A single value that can be compared with another and read as a Boolean.
    /// </summary>
    [Serializable]
    public abstract class ScalarDataValue : DataValue, IComparable<ScalarDataValue>
    {
        internal abstract object ValueObject { get; set; }

        public bool ToBoolean()
        {
            // Numbers convert as nonzero to true and zero to false.
            return Convert.ToBoolean(ValueObject, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Compares the numeric values, whatever the two types; integers are compared exactly.
        /// </summary>
        public int CompareTo(ScalarDataValue other)
        {
            // A null other sorts before every value.
            if (other == null) return 1;
            // If either side is a double, both are compared as doubles. For example, an I64Value
            // of 9007199254740993 compares equal to a DoubleValue of 9007199254740992.0.
            if (Type == DataType.DBL || other.Type == DataType.DBL)
            {
                return Convert.ToDouble(ValueObject, CultureInfo.InvariantCulture)
                    .CompareTo(Convert.ToDouble(other.ValueObject, CultureInfo.InvariantCulture));
            }
            // decimal holds every value from long.MinValue to ulong.MaxValue exactly, so
            // U64Value(ulong.MaxValue) compared with I64Value(-1) gives 1. A Boolean counts as 1
            // or 0.
            return Convert.ToDecimal(ValueObject, CultureInfo.InvariantCulture)
                .CompareTo(Convert.ToDecimal(other.ValueObject, CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            // The invariant culture makes DoubleValue(0.5) print "0.5" under any current culture.
            return Convert.ToString(ValueObject, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public abstract class ScalarDataValue<T> : ScalarDataValue where T : struct
    {
        private T value;

        protected ScalarDataValue(T value)
        {
            this.value = value;
        }

        [XmlAttribute]
        public T Value
        {
            get { return value; }
            set
            {
                // Struct Equals is used, so for a double, setting NaN over NaN raises no
                // notification.
                if (!this.value.Equals(value))
                {
                    this.value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        internal override object ValueObject
        {
            get { return value; }
            // The cast unboxes, so the object must be a boxed T exactly; a boxed int given to a
            // U32Value throws InvalidCastException.
            set { Value = (T)value; }
        }

        /// <summary>
        /// The byte length of a one-element array is the size of T: 1 for bool, 4 for int and uint,
        /// 8 for long, ulong and double.
        /// </summary>
        public override long Size { get { return Buffer.ByteLength(new T[1]); } }

        internal override byte[] GetBytes()
        {
            byte[] bytes = new byte[Size];
            Buffer.BlockCopy(new T[] { value }, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        internal override bool ValueEquals(DataValue other)
        {
            // The cast can't fail, because DataValue.Equals has already required the same runtime
            // type.
            return value.Equals(((ScalarDataValue<T>)other).value);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ value.GetHashCode();
        }
    }

    [Serializable]
    public class BooleanValue : ScalarDataValue<bool>
    {
        /// <summary>
        /// The parameterless constructors give XmlSerializer and the new() constraint of
        /// DataValueArray&lt;T&gt; a default value to create.
        /// </summary>
        public BooleanValue() : this(false) { }
        public BooleanValue(bool value) : base(value) { }
        public override DataType Type { get { return DataType.Boolean; } }
    }

    [Serializable]
    public class I32Value : ScalarDataValue<int>
    {
        public I32Value() : this(0) { }
        public I32Value(int value) : base(value) { }
        public override DataType Type { get { return DataType.I32; } }
    }

    [Serializable]
    public class U32Value : ScalarDataValue<uint>
    {
        public U32Value() : this(0) { }
        public U32Value(uint value) : base(value) { }
        public override DataType Type { get { return DataType.U32; } }
    }

    [Serializable]
    public class I64Value : ScalarDataValue<long>
    {
        public I64Value() : this(0) { }
        public I64Value(long value) : base(value) { }
        public override DataType Type { get { return DataType.I64; } }
    }

    [Serializable]
    public class U64Value : ScalarDataValue<ulong>
    {
        public U64Value() : this(0) { }
        public U64Value(ulong value) : base(value) { }
        public override DataType Type { get { return DataType.U64; } }
    }

    [Serializable]
    public class DoubleValue : ScalarDataValue<double>
    {
        public DoubleValue() : this(0.0) { }
        public DoubleValue(double value) : base(value) { }
        public override DataType Type { get { return DataType.DBL; } }
    }
}

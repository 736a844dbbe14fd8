/*
 * Tests the shared data and file helpers under the sequence API: the order and aliases of DataType
 * codes, parsing integers into the narrowest type, little-endian value bytes and sizes,
 * comparisons across types and with arrays, XML round trips through XMLSerializerUtils, how Error
 * values combine, and symbolic path conversion. Holder is a plain class for the serializer, with a
 * version property and the value and channel types under test.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.VeriStand;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.Internal;
using Xunit;

namespace RealTimeSequenceDefinitionApi.Tests
{
    public class Holder
    {
        public XMLVersionInfo FileFormatVersion { get; set; }
        public DataValue[] Values { get; set; }
        public DataResource Channel { get; set; }
    }

    public class FoundationTests
    {
        /// <summary>
        /// A pack URI to a Holder.xsd resource in the test assembly; DeserializeFrom is given it to
        /// check the file against.
        /// </summary>
        private const string SchemaUri = "pack://application:,,,/RealTimeSequenceDefinitionApi.Tests;component/Holder.xsd";

        [Fact]
        public void NumericTypesAreOrderedFromNarrowestToWidestAndArrayNamesAreOneCode()
        {
            // The codes rise from Boolean through I32, U32, I64 and U64 to DBL, so the wider of
            // two types can be found by comparing them with <.
            Assert.True(DataType.Boolean < DataType.I32 && DataType.I32 < DataType.U32 && DataType.U32 < DataType.I64
                && DataType.I64 < DataType.U64 && DataType.U64 < DataType.DBL);
            // A value array reports Cluster as its type, and ValueArray has the same value as
            // Array.
            Assert.Equal(DataType.Cluster, new DoubleValueArray().Type);
            Assert.Equal(DataType.Array, DataType.ValueArray);
            Assert.Equal(DataType.Int64, new I64Value().Type);
            Assert.Equal((int)DataType.Void, (int)TypeCodes.VoidTypeNum);
        }

        [Fact]
        public void ToBestIntTakesTheNarrowestFittingInteger()
        {
            // The boundaries: 2^31-1 fits I32, 2^31 needs U32, 2^32 needs I64, U64's maximum still
            // parses, and one more overflows.
            Assert.Equal(new I32Value(2147483647), DataValue.ToBestInt("2147483647"));
            Assert.Equal(new U32Value(2147483648u), DataValue.ToBestInt("2147483648"));
            Assert.Equal(new I64Value(4294967296L), DataValue.ToBestInt("4294967296"));
            Assert.Equal(new U64Value(18446744073709551615UL), DataValue.ToBestInt("18446744073709551615"));
            Assert.Throws<OverflowException>(() => DataValue.ToBestInt("18446744073709551616"));
        }

        [Fact]
        public void ValuesWriteTheirLittleEndianBytes()
        {
            var stream = (Stream)new MemoryStream();
            // 258 is 0x0102, so its four bytes are 2, 1, 0, 0, least significant first; the
            // Boolean adds one byte and the array adds its doubles with no count before them.
            new I32Value(258).CopyToStream(ref stream);
            new BooleanValue(true).CopyToStream(ref stream);
            new DoubleValueArray(new[] { 1.0, -2.0 }).CopyToStream(ref stream);
            byte[] expected = new byte[] { 2, 1, 0, 0, 1 }.Concat(BitConverter.GetBytes(1.0)).Concat(BitConverter.GetBytes(-2.0)).ToArray();
            Assert.Equal(expected, ((MemoryStream)stream).ToArray());
            Assert.Equal(4, new I32Value().Size);
            Assert.Equal(1, new BooleanValue().Size);
            Assert.Equal(24, new I64ValueArray(new long[3]).Size);
            Assert.Equal(0, new VoidValue().Size);
        }

        [Fact]
        public void ScalarsCompareAcrossTypesAndArraysCheckEveryElement()
        {
            // ulong.MaxValue compares above long.MaxValue, so the U64 is not wrapped into a
            // negative signed value.
            Assert.True(new U64Value(ulong.MaxValue).CompareTo(new I64Value(long.MaxValue)) > 0);
            Assert.True(new I32Value(2).CompareTo(new DoubleValue(2.5)) < 0);
            Assert.True(new I32Value(-1).ToBoolean());
            var array = new DoubleValueArray(new[] { 1.0, 3.0 });
            // An array comparison holds only when it holds for each element: {1, 3} is at most 3,
            // but not all at least 2.
            Assert.True(array.IsLessThanOrEqualTo(new I32Value(3)));
            Assert.False(array.IsGreaterThanOrEqualTo(new DoubleValue(2.0)));
            Assert.Equal(DataType.DBL, array.GetValues().First().Type);
            // Changing the clone's element leaves the original at 1.0, and the two no longer
            // compare equal.
            var copy = (DoubleValueArray)array.Clone();
            copy.Value[0] = 5;
            Assert.Equal(1.0, array.Value[0]);
            Assert.NotEqual<DataValue>(array, copy);
        }

        [Fact]
        public void SerializerRoundTripsValuesAndRefusesAFileAgainstItsSchema()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var serializer = new XMLSerializerUtils<Holder>();
            // Names the property that holds the file format version; DeserializeFrom is given the
            // same name.
            serializer.SetFileFormatVersion("FileFormatVersion", new XMLVersionInfo(1, 0, 0, 0));
            var holder = new Holder
            {
                FileFormatVersion = new XMLVersionInfo(1, 0, 0, 0),
                Values = new DataValue[] { new DoubleValue(1.5) { Units = "V" }, new U64Value(7), new BooleanValueArray(new[] { true, false }) },
                Channel = new SystemDefinitionChannelResource("Aliases/Speed"),
            };
            string file = Path.Combine(dir, "holder.xml");
            serializer.SerializeTo(file, holder);

            Holder read;
            bool upToDate;
            string message;
            // With no older versions listed, the file written at the current version reads back as
            // up to date; the message is shown if reading fails.
            Assert.True(serializer.DeserializeFrom(file, SchemaUri, "FileFormatVersion", new XMLVersionInfo[0], null, out upToDate, false, out read, out message), message);
            Assert.True(upToDate);
            Assert.Equal(holder.Values, read.Values);
            Assert.Equal(holder.Channel, read.Channel);
            Assert.True(read.FileFormatVersion == holder.FileFormatVersion);

            string other = Path.Combine(dir, "other.xml");
            File.WriteAllText(other, "<Other />");
            // A root element that does not fit the schema makes reading fail, with the file name
            // in the message and read left null.
            Assert.False(serializer.DeserializeFrom(other, SchemaUri, "FileFormatVersion", new XMLVersionInfo[0], null, out upToDate, false, out read, out message));
            Assert.Contains("other.xml", message);
            Assert.Null(read);
        }

        [Fact]
        public void ErrorsKeepTheFirstErrorAndReadAsTrue()
        {
            var warning = new Error(2u, "warning");
            var error = new Error(ErrorCode.NoActiveVeriStandProject, "", "no project");
            Assert.False(Error.NoError);
            Assert.False(warning);
            Assert.True(error);
            // | yields the leftmost operand that reads as true, so the later error is dropped;
            // with none true, the warning is kept over NoError.
            Assert.Same(error, Error.NoError | warning | error | new Error(unchecked((uint)-5), "later"));
            Assert.Same(warning, Error.NoError | warning);
            Assert.Equal(unchecked((uint)ErrorCode.RTSeqVersionInvalid), new Error(new VeriStandException(ErrorCode.RTSeqVersionInvalid, "x")).Code);
        }

        [Fact]
        public void SymbolicPathsRoundTrip()
        {
            string baseDir = Path.Combine(Path.GetTempPath(), "seqs");
            string inside = Path.Combine(baseDir, "sub", "a.nivsseq");
            // A path under the base directory is stored relative to it, one under the startup
            // directory with the %ExecutableStartupPath% prefix, and TryGetFullPath turns both
            // back into full paths.
            string stored = DirectoryUtilities.GetSymbolicPath(inside, baseDir, SpecialDirectories.ExecutableStartupPath);
            Assert.Equal(Path.Combine("sub", "a.nivsseq"), stored);
            string full;
            Assert.True(DirectoryUtilities.TryGetFullPath(stored, baseDir, out full));
            Assert.Equal(inside, full);

            string startup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "b.nivsseq");
            stored = DirectoryUtilities.GetSymbolicPath(startup, baseDir, SpecialDirectories.ExecutableStartupPath);
            Assert.StartsWith("%ExecutableStartupPath%", stored);
            Assert.True(DirectoryUtilities.TryGetFullPath(stored, baseDir, out full));
            Assert.Equal(Path.GetFullPath(startup), full);
            Assert.False(DirectoryUtilities.TryGetFullPath(string.Empty, baseDir, out full));
        }
    }
}

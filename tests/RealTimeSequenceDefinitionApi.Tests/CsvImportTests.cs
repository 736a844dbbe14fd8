/*
 * Checks that a stimulus CSV file imports as a sequence, saves and reloads equal, compiles without
 * events and passes validation. It also checks that malformed CSV files fail validation with a
 * SequenceFileParseException whose message names the problem. Each test writes its files into a
 * directory of its own, named by a fresh GUID under the temp path.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using Xunit;

namespace RealTimeSequenceDefinitionApi.Tests
{
    public class CsvImportTests
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        private string Write(string name, string text)
        {
            // CreateDirectory does nothing when the directory exists, and WriteAllText overwrites,
            // so the invalid-case loop can reuse the name bad.csv for every case.
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void StimulusFileImportsSavesLoadsAndCompiles()
        {
            // The header mixes a plain channel, a slash-separated channel path, a fault state and
            // fault value pair for one channel, and a column with an #EXP(...)# prefix; the last
            // row quotes a field.
            string csv = Write("stimulus.csv",
                "timestamp,Speed,Targets/Controller/User Channel/Load,#FLT_STATE#Brake,#FLT_VALUE#Brake,#EXP(0.5;0.25;10)#Temp\n" +
                "0,1.0,2.0,0,0,20\n" +
                "0.5,1.5,2.5,1,3.5,21\n" +
                "1.0,2.0,\"3.0\",0,0,22\n");
            var imported = new RealTimeSequence(csv);
            Assert.Contains(imported.Variables.Parameters.Variables, p => p.Identifier == "Speed");
            string path = Path.Combine(dir, "stimulus.nivsseq");
            imported.SaveSequence(path);
            var loaded = new RealTimeSequence(path);
            Assert.True(imported.Equals(loaded));

            var compiler = new Compiler(path, false);
            Assert.Empty(compiler.CompilationEvents);
            Exception error;
            Assert.True(Utilities.IsValidSequenceFile(csv, out error));
            Assert.Null(error);
        }

        [Fact]
        public void InvalidStimulusFilesGiveTheirParseErrors()
        {
            // Each pair is CSV text and a fragment its error message must contain: no timestamp
            // column, a name repeated in another case, a short row, three malformed #EXP prefixes,
            // and a fault state of 256.
            var cases = new[]
            {
                Tuple.Create("Speed,Load\n1,2\n", "timestamp"),
                Tuple.Create("timestamp,Speed,speed\n0,1,2\n", "duplicate"),
                Tuple.Create("timestamp,Speed,Load\n0,1,2\n1,2\n", "record 1, field 2"),
                Tuple.Create("timestamp,#EXP(;0.5;0)#Speed\n0,1\n", "expected value"),
                Tuple.Create("timestamp,#EXP(0.5;0.5;0)x#Speed\n0,1\n", "expected value"),
                Tuple.Create("timestamp,#EXP(0.5;0.25;0.5)#Speed\n0,1\n", "expected value"),
                Tuple.Create("timestamp,#FLT_STATE#Brake,#FLT_VALUE#Brake\n0,256,1\n", "The fault state in row 0, column 1 is not valid."),
            };
            foreach (var c in cases)
            {
                Exception error;
                Assert.False(Utilities.IsValidSequenceFile(Write("bad.csv", c.Item1), out error));
                Assert.IsType<SequenceFileParseException>(error);
                Assert.Contains(c.Item2, error.Message);
            }
        }
    }
}

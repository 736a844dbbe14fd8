/*
 * Tests saving real-time sequences and parsing model parameter files. One test saves a sequence
 * that calls a subsequence, packs both into a zip distribution, and unpacks the XML parts to show
 * the call still resolves after the dependency is renamed. The other two parse tab-delimited
 * parameter files and check names, dimensions, values and the messages for malformed input. Each
 * test writes into a fresh temporary folder named by a new GUID.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.StorageInterface;
using Xunit;
using Zip = NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.ZipDistributionUtilities.ZipDistributionUtilities;

namespace RealTimeSequenceDefinitionApi.Tests
{
    public class StorageTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own folder. The
        /// folder is created on demand and is not deleted here.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        /// <summary>
        /// Creates the folder if needed, writes the text and returns the full path for the parser.
        /// Writing the same name again replaces the earlier contents, which the malformed-file loop
        /// relies on.
        /// </summary>
        private string Write(string name, string text)
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ZipHoldsTheSequenceAndItsSubsequence()
        {
            Directory.CreateDirectory(Path.Combine(dir, "lib"));
            var sub = new RealTimeSequence("r", new DoubleValue(0));
            // The subsequence has the top-level file's name in another folder.
            string subPath = Path.Combine(dir, "lib", "Top.nivsseq");
            sub.SaveSequence(subPath);
            var top = new RealTimeSequence();
            // The top sequence refers to the subsequence by absolute path under the alias Sub and
            // calls it, so the distribution has to follow the reference to pick up the second
            // file.
            top.References.AddReference(new Reference("Sub", subPath));
            top.Code.Main.AddStatement(new Expression("Sub()"));
            string topPath = Path.Combine(dir, "Top.nivsseq");
            top.SaveSequence(topPath);

            string zipPath = Path.Combine(dir, "out", "top.zip");
            // Folders already present in the staging area are recorded so that only the ones this
            // call adds are checked afterwards.
            string staging = Path.Combine(Path.GetTempPath(), "NIVS_ZipDists");
            Directory.CreateDirectory(staging);
            string[] stagedBefore = Directory.GetDirectories(staging);
            // The returned URI names the top-level part at the package root, under its own file
            // name.
            Uri topPart = Zip.CreateSequenceZipDistribution(topPath, zipPath);
            Assert.Equal("/Top.nivsseq", topPart.ToString());
            // The staged copies are not left behind.
            Assert.DoesNotContain(Directory.GetDirectories(staging).Except(stagedBefore), d => Directory.Exists(Path.Combine(d, "Top")));

            string extracted = Path.Combine(dir, "extracted");
            Directory.CreateDirectory(extracted);
            using (Package package = Package.Open(zipPath, FileMode.Open, FileAccess.Read))
            {
                // Maps each package-level relationship's target URI to its type. ToDictionary
                // throws on a repeated key, so each part may be related only once.
                var relationships = package.GetRelationships().ToDictionary(r => r.TargetUri.ToString(), r => r.RelationshipType);
                Assert.Equal("http://www.ni.com/veristand/sequences/toplevel", relationships["/Top.nivsseq"]);
                // Both files are named Top.nivsseq, so the dependency is stored as Top_2.nivsseq
                // to avoid a clash at the package root.
                Assert.Equal("http://www.ni.com/veristand/sequences/dependency", relationships["/Top_2.nivsseq"]);
                // Only parts with the text/xml content type are copied out. Each lands as a flat
                // file named by its URI without the leading slash; for example, /Top_2.nivsseq
                // becomes Top_2.nivsseq.
                foreach (PackagePart part in package.GetParts().Where(p => p.ContentType == "text/xml"))
                {
                    using (var target = File.Create(Path.Combine(extracted, part.Uri.ToString().TrimStart('/'))))
                    {
                        part.GetStream().CopyTo(target);
                    }
                }
            }
            // Loading the extracted top sequence and resolving its calls shows the stored
            // reference now points at the renamed sibling, not at the lib folder.
            var loaded = new RealTimeSequence(Path.Combine(extracted, "Top.nivsseq"));
            Assert.Equal(new[] { Path.Combine(extracted, "Top_2.nivsseq") }, loaded.FindAllCalledSubsequencePaths());
        }

        [Fact]
        public void ParameterFileGivesNamesDimensionsAndValues()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German formatting uses a comma as the decimal separator. Reading 1.5 and 1/4
            // correctly under it shows the parser does not depend on the thread culture. The
            // finally block restores the culture for other tests on this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The subscript line in params.txt pulls in this file, which defines gain. After
                // parsing, the alias file renames gain to Model/Gain.
                Write("included.txt", "gain\t1.5\n");
                Write("alias.txt", "gain\tModel/Gain\n");
                // Covers a scalar, an include, a 2 by 3 matrix with a fraction, a braced name
                // given twice, an expression over earlier names, and a matrix built from a name.
                string file = Write("params.txt", "offset\t-2\nsubscript\tincluded.txt\nM\t[1 2 3; 4 5 1/4]\n{odd name}\t7\n{odd name}\t8\nsum\toffset + gain\nmy_mat\t[offset 2]\n");
                // The tab is the field delimiter. AliasFile is only recorded here; the renaming
                // happens in HandleAliasingWrapper, which must run after ParseFile.
                var parser = new ModelParameterParser(file, '\t') { AliasFile = Path.Combine(dir, "alias.txt") };
                parser.ParseFile();
                parser.HandleAliasingWrapper();

                // The duplicated {odd name} yields one entry without braces, and gain appears only
                // under its alias.
                Assert.Equal(new[] { "M", "my_mat", "offset", "Model/Gain", "odd name", "sum" }, parser.ParamNames);
                Assert.Equal(new uint[] { 2, 3 }, parser.ParamData[0].Dim);
                // The rows [1 2 3; 4 5 1/4] give dimensions 2 by 3. Values are stored column by
                // column: 1,4 then 2,5 then 3,0.25.
                Assert.Equal(new[] { 1, 4, 2, 5, 3, 0.25 }, parser.ParamData[0].Value);
                // A scalar such as offset has no dimension array, only a one-element value.
                Assert.Null(parser.ParamData[2].Dim);
                Assert.Equal(new[] { -2.0 }, parser.ParamData[2].Value);
                // Index 3 is Model/Gain, which keeps the 1.5 read from the included file.
                Assert.Equal(new[] { 1.5 }, parser.ParamData[3].Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MalformedParameterFilesGiveTheirMessages()
        {
            // Each case pairs file text with a fragment of the expected message: a line without
            // the tab, three fields, a name starting with a digit, a seqtime call, matrix rows of
            // unequal length, a name used before it is defined, and an include of the file itself.
            var cases = new[]
            {
                Tuple.Create("a\t1\nb 2\n", "Line 2 of the parameter file does not use the delimiter"),
                Tuple.Create("a\t1\t2\n", "too many fields"),
                Tuple.Create("1a\t1\n", "illegal name"),
                Tuple.Create("t\tseqtime()\n", "seqtime"),
                Tuple.Create("m\t[1 2; 3]\n", "different lengths"),
                Tuple.Create("x\ty + 1\n", "y is used before"),
                Tuple.Create("subscript\tself.txt\n", "refers to itself"),
            };
            foreach (var c in cases)
            {
                var e = Assert.Throws<ParameterFileParseException>(() =>
                {
                    // Every case is written to self.txt, so the last case's subscript line names
                    // the very file being parsed.
                    var parser = new ModelParameterParser(Write("self.txt", c.Item1), '\t');
                    parser.ParseFile();
                });
                Assert.Contains(c.Item2, e.Message);
            }
        }
    }
}

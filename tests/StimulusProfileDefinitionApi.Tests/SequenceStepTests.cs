/*
 * Exercises calls to saved real-time sequences from a stimulus profile. Each test saves small
 * sequences into its own temp folder and wraps them in call or group steps that judge the return
 * value. A test then does one of three things: checks the steps for compile errors, runs the
 * profile through RunTests and reads the IEEE 1636.1 result XML, or calls the evaluations
 * directly. SaveSequence and Call work as a pair: the sequence declares one parameter, "level",
 * and every call maps it so the step compiles.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.StimulusProfileDefinitionApi;
using Xunit;

namespace StimulusProfileDefinitionApi.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with each other.
    /// </summary>
    [Collection("gateway")]
    public class SequenceStepTests
    {
        /// <summary>
        /// Every element lookup in the result file must be qualified with this namespace, or it
        /// matches nothing.
        /// </summary>
        private static readonly XNamespace Results = "urn:IEEE-1636.1:2011:01:TestResults";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh GUID-named folder
        /// and same-named sequence files never clash.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public SequenceStepTests()
        {
            Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// The return variable "result" holds the given constant, so a call sees that value
        /// whatever argument it passes; the by-value double "level", defaulting to 1, is the
        /// parameter Call must map.
        /// </summary>
        private string SaveSequence(string name, DataValue returnValue)
        {
            var sequence = new RealTimeSequence("result", returnValue);
            sequence.Variables.Parameters.AddParameter(new ParameterDeclaration("level", new DoubleValue(1), EvaluationMethod.ByValue));
            string path = Path.Combine(dir, name + ".nivsseq");
            sequence.SaveSequence(path);
            return path;
        }

        /// <summary>
        /// Mapping "level" to 2 is what keeps CheckForErrors quiet; an empty mapping list reports
        /// WrongNumberOfParameterMappings, as the last check of CallStepChecksItsFileAndAssignments
        /// shows.
        /// </summary>
        private RealTimeSequenceCallStep Call(string path, Evaluation evaluation)
        {
            var call = new RealTimeSequenceCallStep(path) { OutputEvaluation = evaluation };
            call.AddReplaceParameterAssignment(new RealTimeSequenceCallParameterAssignment("level", new DoubleValue(2)));
            return call;
        }

        [Fact]
        public void CallAndGroupStepsJudgeTheReturnValues()
        {
            string flag = SaveSequence("Flag", new BooleanValue(true));
            string level = SaveSequence("Level", new DoubleValue(3));
            var profile = new StimulusProfile();
            var group = new RealTimeSequenceGroupStep("both");
            // NumericBoundsEvaluation takes the upper bound first, then the lower. The return
            // value 3 lies within [1, 3], so this member passes, but 3 is below [4, 10], so the
            // next one fails.
            group.AddSequence(Call(level, new NumericBoundsEvaluation(new DoubleValue(3), new DoubleValue(1), BoundsCheckType.Inbounds)));
            group.AddSequence(Call(level, new NumericBoundsEvaluation(new DoubleValue(10), new DoubleValue(4), BoundsCheckType.Inbounds)));
            // BooleanEvaluation passes when the value differs from its argument, so the true
            // return passes against false and fails against true; 3 inside [1, 5] passes.
            profile.Main.Steps = new ActionStep[]
            {
                Call(flag, new BooleanEvaluation(false)),
                Call(flag, new BooleanEvaluation(true)),
                Call(level, new NumericBoundsEvaluation(new DoubleValue(5), new DoubleValue(1), BoundsCheckType.Inbounds)),
                group,
            };
            // All five results are expected below, so the run must carry on past the failing
            // second step.
            profile.StopExecutionOnFail = false;
            profile.SaveStimulusProfile(Path.Combine(dir, "calls.nivsstimprof"));
            // Only events of type Error are rejected; warnings may remain.
            Assert.DoesNotContain(profile.CheckForErrors(), e => e.EventType == CompilationEventType.Error);

            var completed = RunTests.Run(profile, "localhost");
            var tests = RunTests.StepResults(completed.ResultFile);
            // The group's own results come last, one per sequence.
            Assert.Equal(new[] { "Passed", "Failed", "Passed", "Passed", "Failed" }, tests.Select(RunTests.Outcome));
            // The first test records the returned value, true, as its datum.
            Assert.Equal("True", tests[0].Element(Results + "TestResult").Element(Results + "TestData").Element(Results + "Datum").Attribute("value").Value);
            Assert.Equal("NotEqualTo", tests[1].Descendants(Results + "Expected").Single().Attribute("comparator").Value);
            // Only limits carrying a comparator are read, and they come upper first (5), then
            // lower (1).
            Assert.Equal(new[] { "5", "1" }, tests[2].Descendants(Results + "Limit").Where(l => l.Attribute("comparator") != null).Select(l => l.Element(Results + "Datum").Attribute("value").Value));
            // The group is found by its step name, "both"; it holds one test per sequence and
            // fails because one of them failed.
            var groupResult = XDocument.Load(completed.ResultFile).Descendants(Results + "TestGroup").Single(g => g.Attribute("name").Value.Contains("both"));
            Assert.Equal(new[] { "Passed", "Failed" }, groupResult.Elements(Results + "Test").Select(RunTests.Outcome));
            Assert.Equal("Failed", RunTests.Outcome(groupResult));
        }

        [Fact]
        public void RemoteCallsRunFromAZipThatIsRemovedAfterwards()
        {
            string level = SaveSequence("Level", new DoubleValue(3));
            var profile = new StimulusProfile();
            profile.Main.Steps = new ActionStep[] { Call(level, new NumericBoundsEvaluation(new DoubleValue(5), new DoubleValue(1), BoundsCheckType.OutOfBounds)) };
            profile.SaveStimulusProfile(Path.Combine(dir, "remote.nivsstimprof"));
            // The folder is created first because FileSystemWatcher rejects a path that does not
            // exist, and the file count is kept to prove the zip is deleted.
            string zips = Path.Combine(Path.GetTempPath(), "nivs");
            Directory.CreateDirectory(zips);
            int before = Directory.GetFiles(zips).Length;

            bool zipped = false;
            using (var watcher = new FileSystemWatcher(zips, "*.zip") { EnableRaisingEvents = true })
            {
                watcher.Created += (s, e) => zipped = true;
                // The run targets the machine name rather than "localhost", and the zip checks
                // below depend on that.
                var completed = RunTests.Run(profile, Environment.MachineName);
                // 3 lies inside [1, 5], so the OutOfBounds evaluation fails the step.
                Assert.Equal("Failed", RunTests.Outcome(RunTests.StepResults(completed.ResultFile)[0]));
            }
            // A zip must have appeared during the run, and the folder must hold as many files as
            // before.
            Assert.True(zipped);
            Assert.Equal(before, Directory.GetFiles(zips).Length);
        }

        [Fact]
        public void CallStepChecksItsFileAndAssignments()
        {
            string level = SaveSequence("Level", new DoubleValue(3));
            // Reducing CheckForErrors to its codes lets each case be compared as an exact list.
            var codes = new Func<RealTimeSequenceCallStep, CompilationEventCode[]>(step => step.CheckForErrors().Select(e => e.Code).ToArray());
            Assert.Empty(codes(Call(level, new AlwaysPassEvaluation())));
            Assert.Equal(new[] { CompilationEventCode.TopLevelSequenceFileDoesNotExist }, codes(Call(Path.Combine(dir, "None.nivsseq"), new AlwaysPassEvaluation())));

            // Setting ParameterAssignments replaces the mapping list, so each of these steps
            // carries only the one shown assignment.
            var unknown = new RealTimeSequenceCallStep(level) { ParameterAssignments = new[] { new RealTimeSequenceCallParameterAssignment("height", new DoubleValue(2)) } };
            var wrongType = new RealTimeSequenceCallStep(level) { ParameterAssignments = new[] { new RealTimeSequenceCallParameterAssignment("level", new BooleanValue(true)) } };
            Assert.Equal(new[] { CompilationEventCode.InvalidChannelMapping }, codes(unknown));
            Assert.Equal(new[] { CompilationEventCode.InvalidChannelMapping }, codes(wrongType));
            Assert.Equal(new[] { CompilationEventCode.WrongNumberOfParameterMappings }, codes(new RealTimeSequenceCallStep(level) { ParameterAssignments = new RealTimeSequenceCallParameterAssignment[0] }));
        }

        [Fact]
        public void EvaluationsFollowTheirRules()
        {
            // BooleanEvaluation passes only when every element differs from its argument, so an
            // I32 0 passes against true and [true, false] fails against false.
            Assert.True(new AlwaysPassEvaluation().Evaluate(new BooleanValue(false)));
            Assert.True(new BooleanEvaluation(false).Evaluate(new BooleanValue(true)));
            Assert.True(new BooleanEvaluation(true).Evaluate(new I32Value(0)));
            Assert.True(new BooleanEvaluation(false).Evaluate(new BooleanValueArray(new[] { true, true })));
            Assert.False(new BooleanEvaluation(false).Evaluate(new BooleanValueArray(new[] { true, false })));

            // Bounds are inclusive and may mix numeric types: 5 and 1 pass, 5.5 fails, and an
            // array passes only when every element is inside.
            var inBounds = new NumericBoundsEvaluation(new DoubleValue(5), new I32Value(1), BoundsCheckType.Inbounds);
            Assert.True(inBounds.Evaluate(new I32Value(5)));
            Assert.True(inBounds.Evaluate(new DoubleValue(1)));
            Assert.False(inBounds.Evaluate(new DoubleValue(5.5)));
            Assert.True(inBounds.Evaluate(new DoubleValueArray(new[] { 1.0, 5.0 })));
            Assert.False(inBounds.Evaluate(new DoubleValueArray(new[] { 1.0, 6.0 })));

            // The boundary counts as inside, so 5 fails here, 6 passes, and [0, 3] fails because 3
            // is inside.
            var outOfBounds = new NumericBoundsEvaluation(new DoubleValue(5), new DoubleValue(1), BoundsCheckType.OutOfBounds);
            Assert.False(outOfBounds.Evaluate(new DoubleValue(5)));
            Assert.True(outOfBounds.Evaluate(new U64Value(6)));
            Assert.True(outOfBounds.Evaluate(new DoubleValueArray(new[] { 0.0, 7.0 })));
            Assert.False(outOfBounds.Evaluate(new DoubleValueArray(new[] { 0.0, 3.0 })));
        }
    }
}

/*
 * Checks that a stimulus profile holding one of each step kind saves and loads without change, and
 * that CheckForErrors names the step whose file is missing or broken. BuildEveryStep writes the
 * sequence, project, tool, macro and parameter files into the test's own temp folder. It returns a
 * profile whose Setup, Main and CleanUp lists point at those files, and both tests start from it.
 * The profile is only saved, loaded and checked here, never run.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.StimulusProfileDefinitionApi;
using Xunit;

namespace StimulusProfileDefinitionApi.Tests
{
    public class ProfileFileTests
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ProfileFileTests()
        {
            Directory.CreateDirectory(dir);
        }

        private string InDir(string name)
        {
            return Path.Combine(dir, name);
        }

        private StimulusProfile BuildEveryStep()
        {
            // A sequence with a by-value double parameter named level, which the call step below
            // overrides with 2.5.
            var sequence = new RealTimeSequence("ok", new BooleanValue(true));
            sequence.Variables.Parameters.AddParameter(new ParameterDeclaration("level", new DoubleValue(1), EvaluationMethod.ByValue));
            sequence.SaveSequence(InDir("Check.nivsseq"));
            File.WriteAllText(InDir("project.nivsproj"), "project");
            File.WriteAllText(InDir("tool.vi"), "tool");
            File.WriteAllText(InDir("macro.nivsmacro"), "click");
            // With these files present, the first error check finds no error-type events.
            File.WriteAllText(InDir("params.txt"), "gain\t2\n");

            var profile = new StimulusProfile { Description = "every step", StopExecutionOnFail = false };
            profile.Setup.Steps = new ActionStep[] { new OpenProjectStep(InDir("project.nivsproj"), "user", "secret", true) { Description = "open" } };
            // Sets a timeout, a group number, the level override and an inclusive bounds check
            // from 1 to 5, so the round trip covers a call step's optional fields.
            var call = new RealTimeSequenceCallStep(InDir("Check.nivsseq")) { Timeout = 500, GroupNumber = 2 };
            call.AddReplaceParameterAssignment(new RealTimeSequenceCallParameterAssignment("level", new DoubleValue(2.5)));
            call.OutputEvaluation = new NumericBoundsEvaluation(new DoubleValue(5), new DoubleValue(1), BoundsCheckType.Inbounds);
            var group = new RealTimeSequenceGroupStep("pair");
            group.AddSequence(new RealTimeSequenceCallStep(InDir("Check.nivsseq")));
            // A threshold-window trigger with high and low limits and one channel group holding
            // one alias channel, so the logging step's nested data is saved too.
            var logging = new StartLoggingStep("log", "run.tdms", 100) { TriggerCondition = NationalInstruments.VeriStand.ClientAPI.Logging.LogInfo.trigger.ThresholdWindow, HighLimit = 3, LowLimit = 1 };
            var channels = new LogChannelGroup("inputs");
            channels.AddChannel(new SystemDefinitionChannelResource("Aliases/Speed"));
            logging.AddChannelGroup(channels);
            // Order matters. The load test reads steps by index: 0 is the shell, 1 the launch, 10
            // the parameter update and 11 the sequence call.
            profile.Main.Steps = new ActionStep[]
            {
                new CommandShell { FileName = "echo", Arguments = "hi", WaitToComplete = true, RedirectStandardOutput = true, Description = "shell" },
                new LaunchNIVeriStand { Timeout = 30, Description = "launch" },
                new MessageBoxStep { Message = "Serial?", Title = "Operator", DefaultText = "1" },
                new OpenWorkspaceStep(),
                new OpenWorkspaceToolStep(InDir("tool.vi")) { InitializationTime = 5 },
                new SendProjectCommandStep(VeriStandProjectCommand.Deploy),
                new SendWorkspaceToolMessageStep(InDir("tool.vi"), "get", "x", 100),
                new MacroPlayerStep(InDir("macro.nivsmacro"), PlayModeEnum.AsFastAsPossible),
                logging,
                new StopLoggingStep("log"),
                new UpdateModelParametersFromFile { FilePath = InDir("params.txt"), Target = "Model", Description = "params" },
                call,
                group,
                new FTPDownload { ServerURL = "127.0.0.1:2121/data.csv", Destination = dir, Filter = ".*", Description = "get" },
                new FTPUpload { ServerURL = "127.0.0.1:2121", Source = InDir("params.txt"), SSL = false },
                new CloseWorkspaceStep(),
                new StepGroup("Inner") { Steps = new ActionStep[] { new CloseWorkspaceStep() } },
            };
            profile.CleanUp.Steps = new ActionStep[] { new CloseProjectStep { Description = "close" } };
            return profile;
        }

        [Fact]
        public void ProfileWithEveryStepSavesAndLoadsTheSame()
        {
            var profile = BuildEveryStep();
            string first = InDir("profile.nivsstimprof");
            // Saves, loads, then saves the loaded copy. Equal file text shows loading keeps
            // everything the save writes.
            profile.SaveStimulusProfile(first);

            var loaded = new StimulusProfile(first);
            string second = InDir("again.nivsstimprof");
            loaded.SaveStimulusProfile(second);

            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
            // Step types and step names must line up position by position.
            Assert.Equal(profile.Main.Steps.Select(s => s.GetType()), loaded.Main.Steps.Select(s => s.GetType()));
            Assert.Equal(profile.Main.Steps.Select(s => s.StepName), loaded.Main.Steps.Select(s => s.StepName));
            Assert.Equal("shell", loaded.Main.Steps[0].Description);
            Assert.Equal("launch", loaded.Main.Steps[1].Description);
            Assert.Equal("params", loaded.Main.Steps[10].Description);
            var call = (RealTimeSequenceCallStep)loaded.Main.Steps[11];
            Assert.Equal(2.5, ((DoubleValue)call.ParameterAssignments[0].Value).Value);
            // CompareTo returns 0 when the loaded high limit equals 5.
            Assert.Equal(0, ((NumericBoundsEvaluation)call.OutputEvaluation).HighLimit.CompareTo(new DoubleValue(5)));
            Assert.Equal("open", loaded.Setup.Steps[0].Description);
            Assert.Equal("close", loaded.CleanUp.Steps[0].Description);
            Assert.False(loaded.StopExecutionOnFail);
            Assert.Equal("every step", loaded.Description);
            // A save that cannot be written throws.
            Assert.Throws<DirectoryNotFoundException>(() => loaded.SaveStimulusProfile(Path.Combine(dir, "missing", "p.nivsstimprof")));
        }

        [Fact]
        public void CheckForErrorsNamesTheStepWhoseFileIsMissing()
        {
            var profile = BuildEveryStep();
            profile.SaveStimulusProfile(InDir("profile.nivsstimprof"));
            // With every file present, no event is of type Error; events of other types are
            // allowed.
            Assert.DoesNotContain(profile.CheckForErrors(), e => e.EventType == CompilationEventType.Error);

            File.Delete(InDir("macro.nivsmacro"));
            File.Delete(InDir("Check.nivsseq"));
            File.WriteAllText(InDir("params.txt"), "a\t1\nb\t{x} * 2\n");
            var events = profile.CheckForErrors().Where(e => e.EventType == CompilationEventType.Error).ToArray();
            Assert.Contains(events, e => e.Code == CompilationEventCode.MacroFileNotFound && e.Message.Contains("macro.nivsmacro"));
            // Either missing-sequence code is accepted for the deleted sequence file.
            Assert.Contains(events, e => e.Code == CompilationEventCode.SequenceFileDoesNotExist || e.Code == CompilationEventCode.TopLevelSequenceFileDoesNotExist);
            // A parse error's text comes out as written, braces and all.
            Assert.Contains(events, e => e.Code == CompilationEventCode.ModelParameterFileParseError && e.Message.Contains("Line 2") && e.Message.Contains("{"));
            // A step with no FilePath reports exactly one event, InvalidMFilePath.
            Assert.Equal(CompilationEventCode.InvalidMFilePath, new UpdateModelParametersFromFile().CheckForErrors().Single().Code);
        }
    }
}

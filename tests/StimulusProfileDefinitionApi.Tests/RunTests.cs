/*
 * Runs saved stimulus profiles end to end against a gateway and inspects the results files they
 * write. The checks cover outcomes per step, group and run, log file placement, and the effect of
 * Stop, Abort, Pause and Continue during a run. Run subscribes to the completion and progress
 * events, starts the asynchronous run and blocks until completion, so progress callbacks act while
 * the test thread waits. Most tests pass the profile through Save and run the reloaded copy. Run,
 * StepResults and Outcome are shared with LocalStepTests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.StimulusProfileDefinitionApi;
using Xunit;

namespace StimulusProfileDefinitionApi.Tests
{
    [Collection("gateway")]
    public class RunTests
    {
        private static readonly XNamespace Results = "urn:IEEE-1636.1:2011:01:TestResults";
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public RunTests()
        {
            // Writes the project, tool and three-click macro files that the gateway steps open.
            Directory.CreateDirectory(dir);
            File.WriteAllText(InDir("project.nivsproj"), "project");
            File.WriteAllText(InDir("tool.vi"), "tool");
            File.WriteAllText(InDir("macro.nivsmacro"), "click\nclick\nclick\n");
        }

        private string InDir(string name)
        {
            return Path.Combine(dir, name);
        }

        /// <summary>
        /// Runs the profile as a caller would and returns what ExecuteCompleted reported.
        /// </summary>
        internal static ExecuteCompletedEventArgs Run(StimulusProfile profile, string gateway, Action<StimulusProfile, ExecuteProgressChangedEventArgs> onProgress = null)
        {
            // Set by the completion handler before it signals done, so it is read only after the
            // wait succeeds.
            ExecuteCompletedEventArgs completed = null;
            using (var done = new ManualResetEvent(false))
            {
                EventHandler<ExecuteCompletedEventArgs> onCompleted = (s, e) => { completed = e; done.Set(); };
                // Passes the profile to the callback, so it can call Stop, Pause or Abort from
                // inside a progress event.
                EventHandler<ExecuteProgressChangedEventArgs> progress = (s, e) => onProgress?.Invoke(profile, e);
                profile.ExecuteCompleted += onCompleted;
                profile.ProgressChanged += progress;
                profile.ExecuteAsync(gateway, "UUT-1");
                // Waits up to 30 seconds, so a run that never completes fails here instead of
                // hanging the test.
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)), "the run did not complete");
                // Unsubscribes so that a profile run again does not report into an earlier call's
                // variables or callback.
                profile.ExecuteCompleted -= onCompleted;
                profile.ProgressChanged -= progress;
            }
            // Every caller expects a run without an error. The unsaved-profile test waits by hand
            // for that reason.
            Assert.Null(completed.Error);
            return completed;
        }

        internal static XElement[] StepResults(string resultFile)
        {
            // The steps' results; an empty group is written as a Test of the result set.
            return XDocument.Load(resultFile).Descendants(Results + "Test").Where(t => t.Parent.Name == Results + "TestGroup").ToArray();
        }

        /// <summary>
        /// Saves to a fixed path and loads it back. The run then has a profile file, and the
        /// results folder and file name are derived from it.
        /// </summary>
        private StimulusProfile Save(StimulusProfile profile)
        {
            profile.SaveStimulusProfile(InDir("profile.nivsstimprof"));
            return new StimulusProfile(InDir("profile.nivsstimprof"));
        }

        [Fact]
        public void ProfileRunsItsGatewayStepsAndWritesTheResults()
        {
            var profile = new StimulusProfile();
            profile.Setup.Steps = new ActionStep[] { new OpenProjectStep(InDir("project.nivsproj"), "", "", false) };
            profile.Main.Steps = new ActionStep[]
            {
                new OpenWorkspaceToolStep(InDir("tool.vi")),
                new SendWorkspaceToolMessageStep(InDir("tool.vi"), "read", "x", 100),
                new SendProjectCommandStep(VeriStandProjectCommand.Deploy),
                new MacroPlayerStep(InDir("macro.nivsmacro"), PlayModeEnum.RealTime),
                new StartLoggingStep("log", "run.tdms", 10) { TimestampFile = true },
                new StopLoggingStep("log"),
            };
            profile.CleanUp.Steps = new ActionStep[] { new CloseWorkspaceStep(), new CloseProjectStep() };
            profile = Save(profile);

            var completed = Run(profile, "localhost");
            // The results file sits under Results and the UUT name beside the profile, named after
            // the profile file.
            Assert.Equal(Path.Combine(dir, "Results", "UUT-1", "profile Test Results.xml"), completed.ResultFile);
            var tests = StepResults(completed.ResultFile);
            // Nine results: one Setup step, six Main steps and two CleanUp steps.
            Assert.Equal(9, tests.Length);
            Assert.All(tests, t => Assert.Equal("Passed", Outcome(t)));
            // tests[2] is the tool message step, whose result holds the text "read:x".
            Assert.Contains(tests[2].Descendants(), e => e.Attribute("value")?.Value == "read:x");
            // A group lasts until its last step ends.
            var main = XDocument.Load(completed.ResultFile).Descendants(Results + "TestGroup").ElementAt(1);
            Assert.Equal(main.Elements(Results + "Test").Last().Attribute("endDateTime").Value, main.Attribute("endDateTime").Value);
            // The timestamped log file lies in the UUT folder with its fields filled.
            string logFile = tests[6].Descendants(Results + "Reference").Single().Attribute("uri").Value;
            // TimestampFile adds the time in parentheses, matched here as digit groups of 2, 2, 4,
            // 2, 2 and 2 joined by dashes.
            Assert.Matches(@"^run \(\d\d-\d\d-\d{4}-\d\d-\d\d-\d\d\)\.tdms$", Path.GetFileName(logFile));
            Assert.Equal(Path.Combine(dir, "Results", "UUT-1"), Path.GetDirectoryName(logFile));
            Assert.True(File.Exists(logFile));
            Assert.Equal(StepExecutionState.Idle, profile.State);
        }
    
        /// <summary>
        /// Reads the value of a result's Outcome element. ResultSet and TestGroup elements have the
        /// same shape, which RunOutcome and the group check rely on.
        /// </summary>
        internal static string Outcome(XElement result)
        {
            return result.Element(Results + "Outcome").Attribute("value").Value;
        }

        private static string[] Outcomes(string resultFile)
        {
            return StepResults(resultFile).Select(Outcome).ToArray();
        }

        private static string RunOutcome(string resultFile)
        {
            return Outcome(XDocument.Load(resultFile).Descendants(Results + "ResultSet").Single());
        }

        [Fact]
        public void StopRunsCleanUpAbortSkipsItAndTheProfileRunsAgain()
        {
            // Twenty clicks per macro make each real-time step longer than the three-click file
            // the constructor wrote.
            File.WriteAllText(InDir("macro.nivsmacro"), string.Join("\n", Enumerable.Repeat("click", 20)));
            var profile = new StimulusProfile();
            profile.Main.Steps = Enumerable.Range(0, 3).Select(i => (ActionStep)new MacroPlayerStep(InDir("macro.nivsmacro"), PlayModeEnum.RealTime)).ToArray();
            profile.CleanUp.Steps = new ActionStep[] { new MacroPlayerStep(InDir("macro.nivsmacro"), PlayModeEnum.AsFastAsPossible) };
            profile = Save(profile);

            // The step that runs when Stop comes is stopped (aborted); CleanUp still runs.
            bool once = false;
            // The flag makes the callback act on the first progress event only. The first Main
            // step passes, the one running at Stop is aborted, the third never starts, and CleanUp
            // passes.
            var stopped = Run(profile, "localhost", (p, e) => { if (!once) { once = true; p.Stop(); } });
            Assert.Equal(new[] { "Passed", "Aborted", "Passed" }, Outcomes(stopped.ResultFile));

            once = false;
            var aborted = Run(profile, "localhost", (p, e) => { if (!once) { once = true; p.Abort(); } });
            // Abort skips CleanUp, so only two results appear and the run as a whole is Aborted.
            Assert.Equal(new[] { "Passed", "Aborted" }, Outcomes(aborted.ResultFile));
            Assert.Equal("Aborted", RunOutcome(aborted.ResultFile));

            // The same profile object runs all four steps again after being stopped and aborted.
            var whole = Run(profile, "localhost");
            Assert.Equal(new[] { "Passed", "Passed", "Passed", "Passed" }, Outcomes(whole.ResultFile));
        }

        [Fact]
        public void PauseHoldsTheRunUntilContinueOrStop()
        {
            var profile = new StimulusProfile();
            // Two 0.2-second sleeps in Main and a CleanUp command that exits at once.
            profile.Main.Steps = Enumerable.Range(0, 2).Select(i => (ActionStep)new CommandShell { FileName = "sleep", Arguments = "0.2", WaitToComplete = true }).ToArray();
            profile.CleanUp.Steps = new ActionStep[] { new CommandShell { FileName = "true", WaitToComplete = true } };
            profile = Save(profile);

            // A pause during the first step holds the run after the second.
            StepExecutionState pausedState = StepExecutionState.Idle;
            var resumed = Run(profile, "localhost", (p, e) =>
            {
                if (e.LastStep != p.Main.Steps[0]) return;
                p.Pause();
                // Half a second later, another thread records the state, which must be Paused, and
                // then continues the run.
                new Thread(() => { Thread.Sleep(500); pausedState = p.State; p.Continue(); }).Start();
            });
            Assert.Equal(StepExecutionState.Paused, pausedState);
            Assert.Equal(new[] { "Passed", "Passed", "Passed" }, Outcomes(resumed.ResultFile));

            // Stop while paused between steps goes on to CleanUp without a Continue.
            var stopped = Run(profile, "localhost", (p, e) =>
            {
                if (e.LastStep != p.Main.Steps[0]) return;
                p.Pause();
                new Thread(() => { Thread.Sleep(500); p.Stop(); }).Start();
            });
            // All three steps pass, because the Stop lands while the run is paused between steps
            // and no step is running to abort.
            Assert.Equal(new[] { "Passed", "Passed", "Passed" }, Outcomes(stopped.ResultFile));
        }

        [Fact]
        public void FailedStepSkipsToCleanUpAndAbortedOutranksFailed()
        {
            var profile = new StimulusProfile();
            // The missing project fails Setup. Under the default StopExecutionOnFail, Main is
            // skipped and CleanUp runs, so only two results appear.
            profile.Setup.Steps = new ActionStep[] { new OpenProjectStep(InDir("missing.nivsproj"), "", "", false) };
            profile.Main.Steps = new ActionStep[] { new CommandShell { FileName = "true", WaitToComplete = true } };
            profile.CleanUp.Steps = new ActionStep[] { new CloseWorkspaceStep() };
            profile = Save(profile);
            var failed = Run(profile, "localhost");
            Assert.Equal(new[] { "Failed", "Failed" }, Outcomes(failed.ResultFile));
            Assert.Equal("Failed", RunOutcome(failed.ResultFile));

            // Without StopExecutionOnFail the run goes on after a failure; a stopped step is
            // aborted, and Aborted outranks Failed in its group and in the run.
            File.WriteAllText(InDir("macro.nivsmacro"), string.Join("\n", Enumerable.Repeat("click", 20)));
            profile.StopExecutionOnFail = false;
            profile.Main.Steps = new ActionStep[]
            {
                new CloseWorkspaceStep(),
                new CommandShell { FileName = "true", WaitToComplete = true },
                new MacroPlayerStep(InDir("macro.nivsmacro"), PlayModeEnum.RealTime),
                new CommandShell { FileName = "true", WaitToComplete = true },
            };
            // Stop is called on each progress event whose last step is a CommandShell; the first
            // such event comes as the macro starts. Results: Setup failed, close failed, shell
            // passed, macro aborted, CleanUp failed, and the last shell never runs.
            var aborted = Run(Save(profile), "localhost", (p, e) => { if (e.LastStep is CommandShell) p.Stop(); });
            Assert.Equal(new[] { "Failed", "Failed", "Passed", "Aborted", "Failed" }, Outcomes(aborted.ResultFile));
            // Group outcomes in the order Setup, Main, CleanUp. Main holds both a Failed and an
            // Aborted step and reports Aborted.
            Assert.Equal(new[] { "Failed", "Aborted", "Failed" }, XDocument.Load(aborted.ResultFile).Descendants(Results + "TestGroup").Select(Outcome));
            Assert.Equal("Aborted", RunOutcome(aborted.ResultFile));
        }

        [Fact]
        public void UnsavedProfileAndMissingSequenceEndThroughTheCompletion()
        {
            var profile = new StimulusProfile();
            profile.Main.Steps = new ActionStep[] { new RealTimeSequenceCallStep(InDir("gone.nivsseq")) };
            profile.CleanUp.Steps = new ActionStep[] { new CommandShell { FileName = "true", WaitToComplete = true } };
            // Waits by hand because Run asserts there is no error. An unsaved profile completes
            // with an Error and no results file.
            ExecuteCompletedEventArgs unsaved = null;
            using (var done = new ManualResetEvent(false))
            {
                EventHandler<ExecuteCompletedEventArgs> onCompleted = (s, e) => { unsaved = e; done.Set(); };
                profile.ExecuteCompleted += onCompleted;
                profile.ExecuteAsync("localhost", "UUT-1");
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)), "the run did not complete");
                profile.ExecuteCompleted -= onCompleted;
            }
            Assert.NotNull(unsaved.Error);
            Assert.Null(unsaved.ResultFile);

            // Saved, it runs again: the call of the missing file fails with the error and CleanUp runs.
            profile.SaveStimulusProfile(InDir("profile.nivsstimprof"));
            // Once saved, the run itself succeeds even though the sequence file is missing. Only
            // the call step fails, with a qualifier beginning "Error: ".
            var tests = StepResults(Run(profile, "localhost").ResultFile);
            Assert.Equal(new[] { "Failed", "Passed" }, tests.Select(Outcome));
            Assert.StartsWith("Error: ", tests[0].Element(Results + "Outcome").Attribute("qualifier").Value);
        }

        [Fact]
        public void RemoteLoggingDownloadsTheLogFiles()
        {
            var profile = new StimulusProfile();
            profile.Main.Steps = new ActionStep[] { new StartLoggingStep("remote", "remote.tdms", 10), new StopLoggingStep("remote") };
            // Runs against the machine name instead of localhost.
            var completed = Run(Save(profile), Environment.MachineName);
            Assert.Equal(new[] { "Passed", "Passed" }, Outcomes(completed.ResultFile));
            var logFile = StepResults(completed.ResultFile)[1].Descendants(Results + "Reference").Single().Attribute("uri").Value;
            // The log lands in the UUT results folder under its plain name, with no timestamp
            // added.
            Assert.Equal(Path.Combine(dir, "Results", "UUT-1", "remote.tdms"), logFile);
            Assert.True(File.Exists(logFile));
        }
    }
}

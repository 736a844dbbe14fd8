/*
 * Runs individual stimulus-profile action steps on the local gateway and reads each step's outcome
 * from the IEEE 1636.1 results file. The steps covered are shell commands, FTP transfers against a
 * local server process, an operator message box answered from a background thread, launching the
 * host program, and loading model parameters. RunSteps saves each profile before running it and
 * returns one result element per step, in order. The gateway collection keeps these runs from
 * overlapping with RunTests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using NationalInstruments.VeriStand.ClientAPI;
using NationalInstruments.VeriStand.Internal;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.StimulusProfileDefinitionApi;
using Xunit;

namespace StimulusProfileDefinitionApi.Tests
{
    /// <summary>
    /// An FTP server on this machine (Debian's pyftpdlib) serving a folder to one user.
    /// </summary>
    internal sealed class FtpServer : IDisposable
    {
        private readonly Process process;

        /// <summary>
        /// Binding a listener to port 0 and releasing it picks a free loopback port. The
        /// constructor then starts python3's pyftpdlib on that port, with write access (-w) for one
        /// user rooted at the folder. It polls up to 100 times, 100 ms apart (about ten seconds),
        /// until a TCP connection succeeds, and throws if none does.
        /// </summary>
        internal FtpServer(string folder)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + Port + " -w -d \"" + folder + "\" -u tester -P secret")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            // Reads stderr asynchronously and discards it, so the server process is not held up by
            // an unread error pipe.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // A successful connect means the server is listening. The probe connection is
                    // closed at once and the constructor returns.
                    using (new TcpClient("127.0.0.1", Port)) { return; }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("The FTP server did not start.");
        }

        internal int Port { get; private set; }

        /// <summary>
        /// Host and port only, with no scheme; steps append a path such as /a.txt.
        /// </summary>
        internal string Url
        {
            get { return "127.0.0.1:" + Port; }
        }

        /// <summary>
        /// Kills the server and waits for it to exit, so the process is gone before the test
        /// inspects the served folder.
        /// </summary>
        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    [Collection("gateway")]
    public class LocalStepTests
    {
        private static readonly XNamespace Results = "urn:IEEE-1636.1:2011:01:TestResults";
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public LocalStepTests()
        {
            Directory.CreateDirectory(dir);
        }

        private string InDir(string name)
        {
            return Path.Combine(dir, name);
        }

        /// <summary>
        /// Turns off StopExecutionOnFail so every step gets a result even after a failure. The
        /// profile is saved first, because an unsaved profile cannot run. It then runs on
        /// localhost, and the per-step results come back in step order.
        /// </summary>
        private XElement[] RunSteps(params ActionStep[] steps)
        {
            var profile = new StimulusProfile { StopExecutionOnFail = false };
            profile.Main.Steps = steps;
            profile.SaveStimulusProfile(InDir("profile.nivsstimprof"));
            return RunTests.StepResults(RunTests.Run(profile, "localhost").ResultFile);
        }

        /// <summary>
        /// Finds the Parameter element with the given ID and returns the value of its single String
        /// element. Single throws if either element is missing or repeated.
        /// </summary>
        private static string ParameterText(XElement result, string id)
        {
            return result.Descendants(Results + "Parameter").Single(p => p.Attribute("ID").Value == id).Descendants(Results + "String").Single().Attribute("value").Value;
        }

        [Fact]
        public void CommandShellKeepsTheOutputAndReportsAMissingProgram()
        {
            var profile = new StimulusProfile { StopExecutionOnFail = false };
            profile.Main.Steps = new ActionStep[]
            {
                new CommandShell { FileName = "sh", Arguments = "-c \"echo out; echo err 1>&2\"", WaitToComplete = true, RedirectStandardOutput = true, RedirectStandardError = true },
                new CommandShell { FileName = InDir("no-such-program"), WaitToComplete = true },
                // The timeout decides even while the output is redirected.
                new CommandShell { FileName = "sh", Arguments = "-c \"sleep 5; echo done\"", WaitToComplete = true, WaitToCompleteTimeout = 1000, RedirectStandardOutput = true },
            };
            profile.SaveStimulusProfile(InDir("profile.nivsstimprof"));
            // This first run only primes the profile; its results are never read.
            RunTests.Run(profile, "localhost");
            // Only the second run is timed. Its 5-second sleep must be cut short by the 1000 ms
            // timeout, keeping the whole run under four seconds.
            var watch = Stopwatch.StartNew();
            // A second run keeps only its own captured text.
            var results = RunTests.StepResults(RunTests.Run(profile, "localhost").ResultFile);
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(4));
            Assert.Equal("Passed", RunTests.Outcome(results[0]));
            Assert.Equal("out", ParameterText(results[0], "Redirected Output").Trim());
            Assert.Equal("err", ParameterText(results[0], "Redirected Error").Trim());
            Assert.Equal("Failed", RunTests.Outcome(results[1]));
            Assert.NotEmpty(results[1].Element(Results + "Outcome").Attribute("qualifier").Value);
            Assert.Equal("Failed", RunTests.Outcome(results[2]));
        }

        [Fact]
        public void FtpUploadsThenDownloadsTwoFiles()
        {
            string served = Directory.CreateDirectory(InDir("served")).FullName;
            string source = Directory.CreateDirectory(InDir("source")).FullName;
            string target = Directory.CreateDirectory(InDir("target")).FullName;
            File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(source, "b.txt"), "beta");
            // c.log does not match the \.txt$ filter and must not reach the server.
            File.WriteAllText(Path.Combine(source, "c.log"), "skipped");
            // A file that another reader holds open is uploaded all the same.
            using (File.OpenRead(Path.Combine(source, "a.txt")))
            using (var server = new FtpServer(served))
            {
                var results = RunSteps(
                    new FTPUpload(server.Url) { UserName = "tester", Password = "secret", Source = source, SourceIsFolder = true, Filter = @"\.txt$" },
                    new FTPDownload { ServerURL = server.Url, UserName = "tester", Password = "secret", ServerURLIsFolder = true, Filter = @"\.txt$", Destination = target },
                    new FTPDownload { ServerURL = server.Url + "/a.txt", UserName = "tester", Password = "wrong", Destination = Directory.CreateDirectory(InDir("other")).FullName });
                Assert.Equal(new[] { "Passed", "Passed", "Failed" }, results.Select(RunTests.Outcome));
                Assert.Contains("530", results[2].Element(Results + "Outcome").Attribute("qualifier").Value);
            }
            // Read after the server is disposed: the served folder must hold exactly the two
            // filtered files, in name order.
            Assert.Equal(new[] { "a.txt", "b.txt" }, Directory.GetFiles(served).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("beta", File.ReadAllText(Path.Combine(target, "b.txt")));
        }

        [Fact]
        public void FtpModesSslAndFilters()
        {
            string served = Directory.CreateDirectory(InDir("served")).FullName;
            string target = Directory.CreateDirectory(InDir("target")).FullName;
            File.WriteAllText(Path.Combine(served, "a.txt"), "new a");
            File.WriteAllText(Path.Combine(served, "b.txt"), "new b");
            // target already holds an older a.txt, so each overwrite mode leaves a different
            // result.
            File.WriteAllText(Path.Combine(target, "a.txt"), "old a");
            // Builds a folder download of .txt files into target with the given mode and SSL flag.
            // ServerURL is filled in later by at, because the server only exists inside the using
            // block.
            Func<OverwriteExistingFileBehavior, bool, FTPDownload> download = (mode, ssl) => new FTPDownload
            {
                UserName = "tester", Password = "secret", ServerURLIsFolder = true, Filter = @"\.txt$", Destination = target, OverwriteExistingFileBehavior = mode, SSL = ssl,
            };
            using (var server = new FtpServer(served))
            {
                Func<FTPDownload, FTPDownload> at = step => { step.ServerURL = server.Url; return step; };
                // Skip keeps the old a.txt and writes b.txt. Unique puts the server's a.txt beside
                // it as "a (1).txt". The SSL download fails against this server, which is started
                // without TLS options.
                var results = RunSteps(
                    at(download(OverwriteExistingFileBehavior.Skip, false)),
                    at(download(OverwriteExistingFileBehavior.Unique, false)),
                    at(download(OverwriteExistingFileBehavior.Overwrite, true)));
                Assert.Equal(new[] { "Passed", "Passed", "Failed" }, results.Select(RunTests.Outcome));
                Assert.Equal("old a", File.ReadAllText(Path.Combine(target, "a.txt")));
                Assert.Equal("new b", File.ReadAllText(Path.Combine(target, "b.txt")));
                Assert.Equal("new a", File.ReadAllText(Path.Combine(target, "a (1).txt")));

                // A plain Overwrite run then replaces the local a.txt with the server's copy.
                RunSteps(at(download(OverwriteExistingFileBehavior.Overwrite, false)));
                Assert.Equal("new a", File.ReadAllText(Path.Combine(target, "a.txt")));

                // An upload keeps the server's file in Skip mode and goes beside it in Unique mode.
                File.WriteAllText(Path.Combine(target, "a.txt"), "local a");
                // Uploads a single file, target's a.txt, to the server root, where a.txt already
                // exists.
                Func<OverwriteExistingFileBehavior, FTPUpload> upload = mode => new FTPUpload(server.Url)
                {
                    UserName = "tester", Password = "secret", Source = Path.Combine(target, "a.txt"), OverwriteExistingFileBehavior = mode,
                };
                results = RunSteps(upload(OverwriteExistingFileBehavior.Skip), upload(OverwriteExistingFileBehavior.Unique));
                Assert.Equal(new[] { "Passed", "Passed" }, results.Select(RunTests.Outcome));
                Assert.Equal("new a", File.ReadAllText(Path.Combine(served, "a.txt")));
                // Unique mode names an uploaded copy with an underscore suffix, a_1.txt, unlike
                // the " (1)" form used by the download.
                Assert.Equal("local a", File.ReadAllText(Path.Combine(served, "a_1.txt")));
            }
            var step1 = new FTPDownload { Filter = "ok" };
            // Filter is checked as a regular expression when it is set. The unbalanced "(" throws
            // and leaves the previous value in place.
            Assert.Throws<ArgumentException>(() => step1.Filter = "(");
            Assert.Equal("ok", step1.Filter);
        }

        [Fact]
        public void MessageBoxKeepsTheOperatorsAnswer()
        {
            // Plays the operator for up to 30 seconds (300 tries, 100 ms apart). It waits for the
            // first open form, then, on that form's UI thread, types into the only text box and
            // clicks the accept button, or the first button when none is set.
            new Thread(() =>
            {
                for (int i = 0; i < 300; i++)
                {
                    Thread.Sleep(100);
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault();
                    if (form == null) continue;
                    form.Invoke((System.Action)(() =>
                    {
                        form.Controls.OfType<TextBox>().Single().Text = "SN-42";
                        ((Button)form.AcceptButton ?? form.Controls.OfType<Button>().First()).PerformClick();
                    }));
                    return;
                }
            }) { IsBackground = true }.Start();
            // The step's Data element must carry the typed text, not the default "1".
            var result = RunSteps(new MessageBoxStep { Message = "Serial?", Title = "Operator", DefaultText = "1" }).Single();
            Assert.Equal("Passed", RunTests.Outcome(result));
            Assert.Equal("SN-42", result.Element(Results + "Data").Element(Results + "String").Attribute("value").Value);
        }

        [Fact]
        public void LaunchStartsTheHostProgramUntilTheGatewayAnswers()
        {
            string installation = Directory.CreateDirectory(InDir("installation")).FullName;
            // Points the installation directory at an empty temp folder, so the step resolves its
            // host program there.
            Environment.SetEnvironmentVariable(DirectoryUtilities.InstallationDirectoryVariable, installation);
            try
            {
                var launch = new LaunchNIVeriStand { Timeout = 20 };
                // The host program stand-in takes the name the step starts.
                var shell = (CommandShell)typeof(LaunchNIVeriStand).GetField("commandShell", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(launch);
                // Copies the HostProgram.exe built beside the tests to the exact file name that
                // the step's private command shell will start.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostProgram.exe"), shell.FileName);
                Assert.False(HostProgram.IsRunning);

                var result = RunSteps(launch).Single();
                // The Status parameter reads True once the gateway answers within the step's
                // Timeout.
                Assert.Equal("True", ParameterText(result, "Status"));
                Assert.True(HostProgram.IsRunning);
            }
            finally
            {
                // Deletes the running-marker file from the installation folder and clears the
                // variable, so later tests start without a running host program.
                File.Delete(Path.Combine(installation, HostProgram.RunningFileName));
                Environment.SetEnvironmentVariable(DirectoryUtilities.InstallationDirectoryVariable, null);
            }
        }

        [Fact]
        public void ModelParametersComeFromATextOrAnMFile()
        {
            File.WriteAllText(InDir("model.m"), "gain = 1;\nmatrix = [1 2 3; 4 5 6];\n");
            // Both files set gain and a 2 by 3 matrix. The text file runs second, so its values
            // are the ones left on the model.
            File.WriteAllText(InDir("params.txt"), "gain\t2.5\nmatrix\t[6 5 4; 3 2 1]\n");
            var results = RunSteps(
                new UpdateModelParametersFromFile { FilePath = InDir("model.m"), Target = "Model" },
                new UpdateModelParametersFromFile { FilePath = InDir("params.txt"), Target = "Model" });
            Assert.Equal(new[] { "Passed", "Passed" }, results.Select(RunTests.Outcome));
            // Asks the same localhost gateway the steps ran against for the current parameter
            // values.
            var manager = (ModelManager)new Factory().GetIModelManager2("localhost");
            Assert.Equal(new[] { 2.5 }, manager.GetValue("Model", "gain").Value);
            // [6 5 4; 3 2 1] read column by column gives 6,3,5,2,4,1.
            Assert.Equal(new[] { 6.0, 3, 5, 2, 4, 1 }, manager.GetValue("Model", "matrix").Value);
        }
    }
}

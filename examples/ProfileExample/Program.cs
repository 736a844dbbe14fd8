// Builds a profile with a sequence call step and a command shell step, saves and loads it, runs it
// against the gateway stand-in and prints each step's outcome and the results file's path.
using System;
using System.IO;
using System.Threading;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using NationalInstruments.VeriStand.StimulusProfileDefinitionApi;

internal static class Program
{
    private static void Main()
    {
        string folder = Path.Combine(Path.GetTempPath(), "profile-example");
        Directory.CreateDirectory(folder);
        string sequencePath = Path.Combine(folder, "Check.nivsseq");
        new RealTimeSequence("ok", new BooleanValue(true)).SaveSequence(sequencePath);

        var profile = new StimulusProfile();
        profile.Main.Steps = new ActionStep[]
        {
            new RealTimeSequenceCallStep(sequencePath) { OutputEvaluation = new BooleanEvaluation(false) },
            new CommandShell { FileName = "echo", Arguments = "hello", WaitToComplete = true, RedirectStandardOutput = true },
        };
        string profilePath = Path.Combine(folder, "Example.nivsstimprof");
        profile.SaveStimulusProfile(profilePath);
        profile = new StimulusProfile(profilePath);

        using (var done = new ManualResetEvent(false))
        {
            profile.ProgressChanged += (s, e) => Console.WriteLine("{0}: {1}", e.LastStep.StepName, e.LastStepResult);
            profile.ExecuteCompleted += (s, e) =>
            {
                Console.WriteLine("Results file: {0}", e.ResultFile);
                done.Set();
            };
            profile.ExecuteAsync("localhost", "UUT-1");
            done.WaitOne();
        }
    }
}

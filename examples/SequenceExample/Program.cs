// Builds a sequence with a parameter, a local and a loop, saves, loads and compiles it, then
// prints the compile events of a faulty sequence.
using System;
using System.IO;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;

/// <summary>
/// Builds a sequence, saves it, reloads and compiles it, then saves a second sequence whose
/// compilation throws and prints the events carried by that exception.
/// </summary>
internal static class Program
{
    private static void Main()
    {
        string folder = Path.Combine(Path.GetTempPath(), "sequence-example");
        Directory.CreateDirectory(folder);

        // The sequence's return variable is named total and starts at 0.0; the loop body adds to
        // it.
        var sequence = new RealTimeSequence("total", new DoubleValue(0));
        sequence.Variables.Parameters.AddParameter(new ParameterDeclaration("step", new DoubleValue(0.5), EvaluationMethod.ByValue));
        sequence.Variables.LocalVariables.AddLocalVariable(new LocalDeclaration("count", new I32Value(10)));
        // The body reads the parameter step and the loop variable i; the local count is the loop's
        // count expression.
        sequence.Code.Main.AddStatement(new ForLoop("i", new Expression("count"), true, new Block(new Statement[] { "total = total + step * i" })));
        string path = Path.Combine(folder, "Sum.nivsseq");
        sequence.SaveSequence(path);

        var loaded = new RealTimeSequence(path);
        // Equals compares the reloaded sequence with the one still in memory, so it shows whether
        // saving and loading kept everything.
        Console.WriteLine("Saved and loaded {0}: equal = {1}", path, loaded.Equals(sequence));
        // The constructor compiles the file, so CompilationEvents is already filled when it is
        // read on the next line.
        var compiler = new Compiler(path, false);
        Console.WriteLine("Compiled {0}: {1} events", compiler.GetTopLevelRealTimeSequence().FileName, compiler.CompilationEvents.Length);

        var faulty = new RealTimeSequence();
        // The expression assigns to a name no declaration gives and adds true to a number.
        faulty.Code.Main.AddStatement(new Expression("missing = 1 + true"));
        string faultyPath = Path.Combine(folder, "Faulty.nivsseq");
        faulty.SaveSequence(faultyPath);
        try
        {
            // Only the exception matters here, so the compiler object is not kept.
            new Compiler(faultyPath, false);
        }
        catch (StimulusProfileCompilationException e)
        {
            foreach (CompilationEvent compilationEvent in e.Events)
            {
                Console.WriteLine("{0} {1}: {2}", compilationEvent.EventType, compilationEvent.Code, compilationEvent.Message);
            }
        }
    }
}

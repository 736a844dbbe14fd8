/*
 * Tests building, saving, loading and compiling sequences. BuildEveryStatement makes a sequence
 * with each statement kind that calls the Scale subsequence saved by SaveSubsequence; the tests
 * save it, read it back, compile it and inspect the image, data spaces and events. Faulty
 * sequences are saved and passed to CompileErrors, which expects a
 * StimulusProfileCompilationException and returns its event codes in order. Each test instance
 * works in its own temporary directory, created by the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;
using Xunit;

namespace RealTimeSequenceDefinitionApi.Tests
{
    public class SequenceTests
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public SequenceTests()
        {
            Directory.CreateDirectory(dir);
        }

        private string Save(RealTimeSequence sequence, string name)
        {
            string path = Path.Combine(dir, name + ".nivsseq");
            sequence.SaveSequence(path);
            return path;
        }

        /// <summary>
        /// A subsequence: Scale(x) returns x * k, where k is a by-reference parameter.
        /// </summary>
        private string SaveSubsequence()
        {
            // The two constructor arguments name and type the return value: result, a double with
            // default 0.
            var sub = new RealTimeSequence("result", new DoubleValue(0));
            sub.Variables.Parameters.AddParameter(new ParameterDeclaration("x", new DoubleValue(1), EvaluationMethod.ByValue));
            sub.Variables.Parameters.AddParameter(new ParameterDeclaration("k", new DoubleValue(2), EvaluationMethod.ByReference));
            sub.Code.Main.AddStatement(new Expression("result = x * k"));
            return Save(sub, "Scale");
        }

        private RealTimeSequence BuildEveryStatement(string subPath)
        {
            // Returns ok, a Boolean defaulting to true; the return value and the declarations that
            // follow fill the data space slots counted in CompilingGivesTheImageAndTheQueries.
            var seq = new RealTimeSequence("ok", new BooleanValue(true));
            seq.References.AddReference(new Reference("Scale", subPath));
            seq.Variables.Parameters.AddParameter(new ParameterDeclaration("gain", new DoubleValue(1.5), EvaluationMethod.ByValue));
            seq.Variables.Parameters.AddParameter(new ParameterDeclaration("limits", new DoubleValueArray(new[] { 1.0, 2.0 }), EvaluationMethod.ByReference));
            seq.Variables.LocalVariables.AddLocalVariable(new LocalDeclaration("total", new DoubleValue(0)));
            seq.Variables.LocalVariables.AddLocalVariable(new LocalDeclaration("count", new I32Value(3)));
            seq.Variables.LocalVariables.AddLocalVariable(new LocalDeclaration("samples", new I64ValueArray(new long[] { 4, 5, 6 })));
            seq.Variables.ChannelReferences.AddChannelReference(new ChannelReferenceDeclaration("speed", new SystemDefinitionChannelResource("Aliases/Speed")));

            seq.Code.Setup.AddStatement(new Comment("start at zero"));
            seq.Code.Setup.AddStatement(new Expression("total = 0"));
            // Strings stand in the Statement arrays, so Statement must have an implicit conversion
            // from string; Scale is the alias from the reference added above.
            seq.Code.Main.AddStatement(new IfElse(new Expression("gain > 1"), new Block(new Statement[] { "total = Scale(gain, total)" }), new Block(new Statement[] { "total = -1" })));
            seq.Code.Main.AddStatement(new WhileLoop(new Expression("total < 10"), true, new Block(new Statement[] { "total += 1" })));
            seq.Code.Main.AddStatement(new DoWhileLoop(new Expression("count > 0"), false, new Block(new Statement[] { "count -= 1" })));
            seq.Code.Main.AddStatement(new ForLoop("i", new Expression("count"), true, new Block(new Statement[] { "total = total + i" })));
            seq.Code.Main.AddStatement(new ForEachLoop("s", new Expression("samples"), false, new Block(new Statement[] { "total = total + s" })));
            seq.Code.Main.AddStatement(new Switch(new Expression("count"),
                new Cases(new[] { new CaseStatement(new Expression("1"), new Block(new Statement[] { "speed = 1" })), new CaseStatement(new Expression("2"), new Block(new Statement[] { new Yield() })) }),
                new DefaultCase()));
            // The worker task calls Scale again, giving it a second instance, and watcher stops
            // worker by its name.
            var worker = new Task("worker", new Block(new Statement[] { "total = Scale(total, total)", new Yield() }));
            var watcher = new Task("watcher", new Block(new Statement[] { new StopTask("worker") }));
            seq.Code.Main.AddStatement(new Multitask(new[] { worker, watcher }));
            seq.Code.Main.AddStatement(new GenerateError(-7, "too fast", ErrorAction.StopSequence));
            seq.Code.CleanUp.AddStatement(new Expression("speed = 0"));
            return seq;
        }

        [Fact]
        public void SequenceWithEveryStatementSavesAndLoadsEqual()
        {
            var seq = BuildEveryStatement(SaveSubsequence());
            string path = Save(seq, "Top");
            var loaded = new RealTimeSequence(path);
            // Equals compares the built sequence with the one read from disk; the asserts after it
            // check count, statement types and default values after the round trip.
            Assert.True(seq.Equals(loaded));
            Assert.Equal(seq.Code.Main.Body.Statements.Length, loaded.Code.Main.Body.Statements.Length);
            // Index 2 of Main comes after the IfElse and the WhileLoop.
            Assert.IsType<DoWhileLoop>(loaded.Code.Main.Body.Statements[2]);
            Assert.Equal("start at zero", ((Comment)loaded.Code.Setup.Body.Statements[0]).Text);
            Assert.Equal(new[] { 4L, 5L, 6L }, ((I64ValueArray)loaded.Variables.LocalVariables.Variables[2].DefaultValue).Value);
            // The search goes below children that fail the predicate, whatever their type.
            Assert.IsType<StopTask>(loaded.FindRecursive<BaseNode>(n => n is StopTask));
        }
    
        [Fact]
        public void ChannelEditsAreForwardedAfterReassignmentAndConversion()
        {
            var assigned = new ChannelReferenceDeclaration("speed", new SystemDefinitionChannelResource("Aliases/Speed"));
            // Assigning the same channel back and casting a parameter must both keep change
            // forwarding: one edit to the inner channel raises one PropertyChanged, for Channel.
            assigned.Channel = assigned.Channel;
            // A by-reference parameter converts by an explicit cast to a channel reference
            // declaration.
            var converted = (ChannelReferenceDeclaration)new ParameterDeclaration("load", new DoubleValue(0), EvaluationMethod.ByReference);
            foreach (var declaration in new[] { assigned, converted })
            {
                var changes = new List<string>();
                declaration.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
                declaration.Channel.Channel = "Aliases/Other";
                Assert.Equal(new[] { "Channel" }, changes);
            }
            var parameter = new ParameterDeclaration("load", new DoubleValue(0), EvaluationMethod.ByReference);
            // A parameter's channel is its DefaultAssignment, so the same edit raises
            // DefaultAssignment instead.
            parameter.DefaultAssignment = parameter.DefaultAssignment;
            var parameterChanges = new List<string>();
            parameter.PropertyChanged += (s, e) => parameterChanges.Add(e.PropertyName);
            parameter.DefaultAssignment.Channel = "Aliases/Other";
            Assert.Equal(new[] { "DefaultAssignment" }, parameterChanges);
        }

        [Fact]
        public void CompilingGivesTheImageAndTheQueries()
        {
            string subPath = SaveSubsequence();
            string path = Save(BuildEveryStatement(subPath), "Top");
            // The second argument is true here, and IsDebuggable reads true below.
            var compiler = new Compiler(path, true);

            Assert.DoesNotContain(compiler.CompilationEvents, e => e.EventType == CompilationEventType.Error);
            Assert.Equal(path, compiler.GetTopLevelRealTimeSequence().FilePath);
            // The called file can be looked up by its path, with both of its parameters.
            Assert.Equal(2, compiler.GetRealTimeSequence(subPath).Variables.Parameters.Variables.Length);
            Assert.True(compiler.ContainsFaulting);
            Assert.True(compiler.IsDebuggable);
            long slot;
            compiler.FindVariable(path, "total", out slot);
            // After the reserved slot, the return value, two parameters and a channel.
            Assert.Equal(5, slot);
            compiler.FindVariable(path, "nothing", out slot);
            // An unknown name gives slot -1 rather than an exception.
            Assert.Equal(-1, slot);

            long[] image = compiler.CompiledInstance;
            Assert.Equal(2, image[0]);
            Assert.Equal(compiler.SequenceIndex[1].FirstInstruction, image[2]);
            Assert.Equal(compiler.Codespace.Length, image[3]);
            // Scale is called from the main task and from the worker task: two instances.
            Assert.Equal(2, compiler.SequenceIndex[1].CloneCount);
            string file;
            // Data space id 2 maps back to the Scale file.
            compiler.FindSequenceByDataspaceId(2, out file);
            Assert.Equal(subPath, file);
        }

        [Fact]
        public void CalledSubsequencePathsAreListed()
        {
            string subPath = SaveSubsequence();
            var seq = BuildEveryStatement(subPath);
            seq.References.AddReference(new Reference("Unused", Path.Combine(dir, "Unused.nivsseq")));
            seq.Code.Main.AddStatement(new Expression("NotAReference(1)"));
            // Only references the code calls are listed: Unused is referenced but never called,
            // and NotAReference is called without a reference.
            Assert.Equal(new[] { subPath }, seq.FindAllCalledSubsequencePaths());
        }
    
        private static CompilationEventCode[] CompileErrors(string path)
        {
            // Compiling a faulty sequence throws from the constructor; the codes keep the order of
            // Events.
            var e = Assert.Throws<StimulusProfileCompilationException>(() => new Compiler(path, false));
            return e.Events.Select(x => x.Code).ToArray();
        }

        /// <summary>
        /// Saves a sequence whose Main is one statement calling through a single reference; the
        /// called file need not exist.
        /// </summary>
        private string SaveCalling(string name, string alias, string calledPath, string statement)
        {
            var seq = new RealTimeSequence();
            seq.References.AddReference(new Reference(alias, calledPath));
            seq.Code.Main.AddStatement(new Expression(statement));
            return Save(seq, name);
        }

        [Fact]
        public void FaultySequencesGiveTheirCompilationEvents()
        {
            string subPath = SaveSubsequence();
            var undeclared = new RealTimeSequence();
            undeclared.Code.Main.AddStatement(new Expression("y = 1"));
            Assert.Contains(CompilationEventCode.VariableUndeclared, CompileErrors(Save(undeclared, "Undeclared")));

            // An expression that does not parse reports just that, and its void type.
            var invalid = new RealTimeSequence();
            invalid.Code.Main.AddStatement(new Switch(new Expression("1 +")));
            Assert.Equal(new[] { CompilationEventCode.InvalidExpression, CompilationEventCode.VoidSwitchExpression }, CompileErrors(Save(invalid, "Invalid")));

            // Scale takes x and k, so a call with one argument is the wrong number.
            Assert.Contains(CompilationEventCode.WrongNumberOfArguments, CompileErrors(SaveCalling("Args", "Scale", subPath, "Scale(1)")));

            string missing = SaveCalling("Missing", "Gone", Path.Combine(dir, "Gone.nivsseq"), "Gone()");
            // A missing called file and a missing top-level file give different codes, and the
            // latter is the only event.
            Assert.Contains(CompilationEventCode.SequenceFileDoesNotExist, CompileErrors(missing));

            Assert.Equal(new[] { CompilationEventCode.TopLevelSequenceFileDoesNotExist }, CompileErrors(Path.Combine(dir, "None.nivsseq")));
        }

        [Fact]
        public void RecursionBetweenFilesIsFound()
        {
            // A calls B, B calls C and C calls A, so the cycle spans three files and is reported
            // once, with the full chain in its message.
            string a = Path.Combine(dir, "A.nivsseq"), b = Path.Combine(dir, "B.nivsseq"), c = Path.Combine(dir, "C.nivsseq");
            SaveCalling("A", "B", b, "B()");
            SaveCalling("B", "C", c, "C()");
            SaveCalling("C", "A", a, "A()");
            var e = Assert.Throws<StimulusProfileCompilationException>(() => new Compiler(a, false));
            var recursion = Assert.Single(e.Events, x => x.Code == CompilationEventCode.Recursion);
            Assert.Contains(a + "->" + b + "->" + c + "->" + a, recursion.Message);

            // A sequence called twice is not recursion.
            SaveCalling("C", "Scale", SaveSubsequence(), "Scale(1, 2)");
            // C now calls Scale instead of A, so compiling from B takes B, C and Scale: three
            // entries and no recursion.
            var compiler = new Compiler(b, false);
            Assert.Equal(3, compiler.SequenceIndex.Length);
        }

        [Fact]
        public void DataSpacesLayOutParametersArraysAndChannels()
        {
            var seq = new RealTimeSequence("ret", new I32Value(0));
            seq.Variables.Parameters.AddParameter(new ParameterDeclaration("byValue", new U32Value(1), EvaluationMethod.ByValue));
            seq.Variables.Parameters.AddParameter(new ParameterDeclaration("byRef", new DoubleValue(1), EvaluationMethod.ByReference));
            seq.Variables.Parameters.AddParameter(new ParameterDeclaration("table", new DoubleValueArray(new[] { 1.0, 2.0 }), EvaluationMethod.ByValue));
            seq.Variables.ChannelReferences.AddChannelReference(new ChannelReferenceDeclaration("speed", new SystemDefinitionChannelResource("Aliases/Speed")));
            seq.Variables.LocalVariables.AddLocalVariable(new LocalDeclaration("flags", new BooleanValueArray(new[] { true, false, true })));
            var compiler = new Compiler(Save(seq, "Layout"), false);

            var entries = compiler.Dataspaces[0].index.ToArray();
            Assert.Equal(new[] { "$__RESERVED__$", "ret", "byValue", "byRef", "table", "speed", "flags" }, entries.Select(x => x.name));
            // The reserved entry and ret both sit at offset 0; byValue starts at 8 though ret uses
            // 4 bytes; the channel speed has offset -1; the three Boolean flags take 3 bytes at
            // 64, and the total of 72 is 67 rounded up to a multiple of 8.
            Assert.Equal(new long[] { 0, 0, 8, 16, 40, -1, 64 }, entries.Select(x => x.offset));
            Assert.Equal(new long[] { 0, 0, 0, 1, 0x31, 0x2000, 0x30 }, entries.Select(x => x.flags));
            Assert.Equal(new long[] { 0, 4, 4, 8, 16, 8, 3 }, entries.Select(x => x.size));
            // table's entry type is DBL, the type of its elements.
            Assert.Equal(DataType.DBL, entries[4].type);
            Assert.Equal(72, compiler.Dataspaces[0].datasize);

            // Redeclaring a name is an event, not an exception of another kind.
            seq.Variables.LocalVariables.AddLocalVariable(new LocalDeclaration("byValue", new I32Value(0)));
            Assert.Contains(CompilationEventCode.LocalDeclarationError, CompileErrors(Save(seq, "Twice")));
        }

        [Fact]
        public void ArithmeticPromotesToTheWiderTypeAndMismatchesAreReported()
        {
            var seq = new RealTimeSequence();
            seq.Variables.LocalVariables.AddLocalVariable(new LocalDeclaration("n", new I32Value(1)));
            seq.Variables.LocalVariables.AddLocalVariable(new LocalDeclaration("u", new U64Value(2)));
            seq.Variables.LocalVariables.AddLocalVariable(new LocalDeclaration("d", new DoubleValue(3)));
            // The inner results go to temporaries of the wider operand type.
            seq.Code.Main.AddStatement(new Expression("d = (n + u) * 1.5"));
            seq.Code.Main.AddStatement(new Expression("u = n * 1.5 + u"));
            var compiler = new Compiler(Save(seq, "Promote"), false);
            // By statement order, temps[0] holds n + u, I32 with U64 giving U64, and temps[1]
            // holds n * 1.5, I32 with DBL giving DBL.
            var temps = compiler.Dataspaces[0].index.Where(x => x.name.StartsWith("$__TEMP_")).Select(x => x.type).ToArray();
            Assert.Equal(DataType.U64, temps[0]);
            Assert.Equal(DataType.DBL, temps[1]);

            // Three mismatches added to the same sequence: a Boolean plus an integer, an I32 as a
            // loop test, and conditional branches of U64 and DBL.
            seq.Code.Main.AddStatement(new Expression("d = true + 1"));
            seq.Code.Main.AddStatement(new WhileLoop(new Expression("n"), false));
            seq.Code.Main.AddStatement(new Expression("d = n > 0 ? u : d"));
            var codes = CompileErrors(Save(seq, "Mismatch"));
            Assert.Contains(CompilationEventCode.NoMatchingSignature, codes);
            Assert.Contains(CompilationEventCode.InvalidTestExpressionType, codes);
            Assert.Contains(CompilationEventCode.ConditionalExpressionTypeMismatch, codes);
        }
    }
}

// Stand-in for the stimulus profile session of the test system's gateway client API: the
// sequence calls that a profile step deploys to the target and their completion. The engine
// that runs compiled sequences is not rebuilt: once deployed, the session completes each call
// in turn (10 ms each, held while paused) with the return value the called sequence declares
// (read from its file, or from the zip package of a remote call), or with the value a caller set
// in ReturnValues for that sequence file, or fails it with an error when the sequence cannot be
// loaded; then the session completes. Stop and Abort complete the calls still open as aborted.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using NationalInstruments.VeriStand.Data;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi;

namespace NationalInstruments.VeriStand.ClientAPI
{
    public delegate void DOnSequenceComplete(object sender, SequenceCompleteEventArgs e);

    public delegate void DOnSessionComplete(object sender, EventArgs e);

    public class SequenceParameterAssignmentInfo
    {
        public SequenceParameterAssignmentInfo(string parameterName, DataResource value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; private set; }

        public DataResource Value { get; private set; }
    }

    public class SequenceCallInfo
    {
        /// <summary>
        /// The constructor drops autoRestart, so no call here ever starts again after it completes,
        /// whereas in the real API the flag restarts a call when it ends.
        /// </summary>
        public SequenceCallInfo(string sequencePath, string target, SequenceParameterAssignmentInfo[] parameters, bool autoRestart, double timeout)
        {
            SequencePath = sequencePath;
            Target = target;
            Parameters = parameters;
            Timeout = timeout;
        }

        public string SequencePath { get; private set; }

        public string Target { get; private set; }

        public SequenceParameterAssignmentInfo[] Parameters { get; private set; }

        public double Timeout { get; private set; }

        public int GroupNumber { get; set; }
    }

    /// <summary>
    /// A call of a sequence that reaches the target as a zip package.
    /// </summary>
    public class RemoteSequenceCallInfo : SequenceCallInfo
    {
        public RemoteSequenceCallInfo(string sequencePath, string target, SequenceParameterAssignmentInfo[] parameters, bool autoRestart, double timeout, string zipPath)
            : base(sequencePath, target, parameters, autoRestart, timeout)
        {
            ZipPath = zipPath;
        }

        public string ZipPath { get; private set; }
    }

    public class SequenceCompleteEventArgs : EventArgs
    {
        public SequenceCompleteEventArgs(DataValue returnValue, bool aborted, Error error)
        {
            ReturnValue = returnValue;
            Aborted = aborted;
            Error = error;
        }

        public DataValue ReturnValue { get; private set; }

        public bool Aborted { get; private set; }

        public Error Error { get; private set; }
    }

    public interface ISequenceControl
    {
        string Name { get; }
        event DOnSequenceComplete SequenceComplete;
    }

    public interface IStimulusProfileSession
    {
        string[] SequenceNames { get; }
        bool Deployed { get; }
        event DOnSessionComplete SessionComplete;
        ISequenceControl GetSequence(string name);
        Error Deploy(bool run, out string sessionId);
        Error Undeploy();
        Error Run();
        Error Pause();
        Error Stop();
        Error Abort();
    }

    internal class SequenceControl : ISequenceControl
    {
        internal SequenceControl(string name, SequenceCallInfo call)
        {
            Name = name;
            Call = call;
        }

        public string Name { get; private set; }

        internal SequenceCallInfo Call { get; private set; }

        internal bool Completed { get; set; }

        public event DOnSequenceComplete SequenceComplete;

        internal void Complete(DataValue returnValue, bool aborted, Error error)
        {
            SequenceComplete?.Invoke(this, new SequenceCompleteEventArgs(returnValue, aborted, error));
        }
    }

    internal class StimulusProfileSession : IStimulusProfileSession
    {
        /// <summary>
        /// Return values that calls of a sequence file (by its full path) complete with, in
        /// place of the sequence's declared default.
        /// </summary>
        public static readonly IDictionary<string, DataValue> ReturnValues = new Dictionary<string, DataValue>();

        private readonly object sync = new object();
        private readonly List<SequenceControl> sequences = new List<SequenceControl>();
        private bool paused;
        private bool ending;

        internal StimulusProfileSession(SequenceCallInfo[] calls)
        {
            var counts = new Dictionary<string, int>();
            foreach (SequenceCallInfo call in calls)
            {
                string file = Path.GetFileNameWithoutExtension(call.SequencePath);
                int count;
                counts[file] = counts.TryGetValue(file, out count) ? count + 1 : 1;
                sequences.Add(new SequenceControl(file + ":" + counts[file], call));
            }
        }

        public string[] SequenceNames
        {
            get { return sequences.Select(s => s.Name).ToArray(); }
        }

        public bool Deployed { get; private set; }

        public event DOnSessionComplete SessionComplete;

        public ISequenceControl GetSequence(string name)
        {
            return sequences.First(s => s.Name == name);
        }

        public Error Deploy(bool run, out string sessionId)
        {
            sessionId = Guid.NewGuid().ToString();
            Deployed = true;
            paused = !run;
            new Thread(RunCalls) { IsBackground = true }.Start();
            return Error.NoError;
        }

        public Error Undeploy()
        {
            lock (sync)
            {
                Deployed = false;
                ending = true;
            }
            return Error.NoError;
        }

        public Error Run()
        {
            paused = false;
            return Error.NoError;
        }

        public Error Pause()
        {
            paused = true;
            return Error.NoError;
        }

        public Error Stop()
        {
            return Abort();
        }

        public Error Abort()
        {
            lock (sync)
            {
                if (ending)
                {
                    return Error.NoError;
                }
                ending = true;
            }
            foreach (SequenceControl sequence in sequences)
            {
                CompleteOnce(sequence, null, true, Error.NoError);
            }
            SessionComplete?.Invoke(this, EventArgs.Empty);
            return Error.NoError;
        }

        private void RunCalls()
        {
            foreach (SequenceControl sequence in sequences)
            {
                do
                {
                    // A call's Parameters and Timeout are not used here, so a call never times out
                    // and its arguments have no effect on the value it completes with, unlike the
                    // real session, which passes them to the running sequence.
                    Thread.Sleep(10);
                }
                while (paused && !ending);
                if (ending)
                {
                    return;
                }
                DataValue returnValue;
                try
                {
                    returnValue = ReturnValueOf(sequence.Call);
                }
                catch (Exception e)
                {
                    // A sequence that cannot be loaded fails its call with the error.
                    CompleteOnce(sequence, null, false, new Error(e));
                    continue;
                }
                CompleteOnce(sequence, returnValue, false, Error.NoError);
            }
            lock (sync)
            {
                if (ending)
                {
                    return;
                }
                ending = true;
            }
            SessionComplete?.Invoke(this, EventArgs.Empty);
        }

        private void CompleteOnce(SequenceControl sequence, DataValue returnValue, bool aborted, Error error)
        {
            lock (sequence)
            {
                if (sequence.Completed)
                {
                    return;
                }
                sequence.Completed = true;
            }
            sequence.Complete(returnValue, aborted, error);
        }

        private static DataValue ReturnValueOf(SequenceCallInfo call)
        {
            DataValue value;
            lock (ReturnValues)
            {
                if (ReturnValues.TryGetValue(Path.GetFullPath(call.SequencePath), out value))
                {
                    return value;
                }
            }
            var remote = call as RemoteSequenceCallInfo;
            string path = remote == null ? call.SequencePath : ExtractTopLevel(remote.ZipPath);
            return new RealTimeSequence(path).Variables.ReturnType.DefaultValue;
        }

        /// <summary>
        /// Unpacks a sequence zip package and returns the path of its top-level sequence.
        /// </summary>
        private static string ExtractTopLevel(string zipPath)
        {
            string folder = Path.Combine(Path.GetTempPath(), "gateway-sequences", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string topLevel = null;
            using (Package package = Package.Open(zipPath, FileMode.Open, FileAccess.Read))
            {
                foreach (PackageRelationship relationship in package.GetRelationships())
                {
                    PackagePart part = package.GetPart(relationship.TargetUri);
                    string file = Path.Combine(folder, Path.GetFileName(part.Uri.OriginalString));
                    using (Stream source = part.GetStream(), target = File.Create(file))
                    {
                        source.CopyTo(target);
                    }
                    if (relationship.RelationshipType.EndsWith("/toplevel", StringComparison.Ordinal))
                    {
                        topLevel = file;
                    }
                }
            }
            return topLevel;
        }
    }
}

// Stand-in for the data logging service of the test system's gateway client API and its
// logging specification classes. A session records its specification while it runs; stopping
// it writes the log file, a text file that lists the file's properties, channel groups and
// channels (the real service writes TDMS data), under its path with the {Month} ... {Second}
// fields filled from the session's start. A session with temporary log files (a remote
// target) writes into the gateway's own folder, from which DownloadLogFiles copies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NationalInstruments.VeriStand.ClientAPI.Logging;

namespace NationalInstruments.VeriStand.ClientAPI
{
    public interface IDataLogging
    {
        Error StartDataLoggingSession(string configurationName, DataLoggingSpecification specification);
        Error StopDataLoggingSession(string configurationName, out string[] logFiles);
        Error StopDataLoggingSession(string configurationName, bool clearSession, out string[] logFiles);
        Error DownloadLogFiles(string configurationName, string[] logFiles, string localFolder, out Error[] fileErrors);
        Error ClearDataLoggingSession(string configurationName);
    }

    internal class DataLogging : IDataLogging
    {
        internal const int NoSession = -307865;
        private readonly Dictionary<string, DataLoggingSpecification> running = new Dictionary<string, DataLoggingSpecification>();
        private readonly Dictionary<string, DateTime> started = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, string[]> stopped = new Dictionary<string, string[]>();
        private readonly string targetFolder = Path.Combine(Path.GetTempPath(), "gateway-logs", Guid.NewGuid().ToString());

        public Error StartDataLoggingSession(string configurationName, DataLoggingSpecification specification)
        {
            lock (running)
            {
                if (running.ContainsKey(configurationName) || stopped.ContainsKey(configurationName))
                {
                    return new Error(unchecked((uint)NoSession - 1), configurationName, "The logging session is in use.");
                }
                running.Add(configurationName, specification);
                started[configurationName] = DateTime.Now;
            }
            return Error.NoError;
        }

        public Error StopDataLoggingSession(string configurationName, out string[] logFiles)
        {
            return StopDataLoggingSession(configurationName, true, out logFiles);
        }

        public Error StopDataLoggingSession(string configurationName, bool clearSession, out string[] logFiles)
        {
            DataLoggingSpecification specification;
            DateTime start;
            lock (running)
            {
                logFiles = new string[0];
                if (!running.TryGetValue(configurationName, out specification))
                {
                    return new Error(unchecked((uint)NoSession), configurationName, "No logging session runs.");
                }
                running.Remove(configurationName);
                start = started[configurationName];
            }
            TdmsLogFile file = specification.LogFile;
            string path = file.Path;
            foreach (var field in new[] { "Month:MM", "Day:dd", "Year:yyyy", "Hour:HH", "Minute:mm", "Second:ss" })
            {
                string[] parts = field.Split(':');
                path = path.Replace("{" + parts[0] + "}", start.ToString(parts[1], CultureInfo.InvariantCulture));
            }
            if (specification.CreateTemporaryLogFiles)
            {
                Directory.CreateDirectory(targetFolder);
                path = Path.Combine(targetFolder, Path.GetFileName(path));
                logFiles = new[] { Path.GetFileName(path) };
            }
            else
            {
                logFiles = new[] { path };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var lines = new List<string> { "Description: " + file.Description };
            lines.AddRange(file.Properties.Select(p => p.Key + ": " + p.Value));
            foreach (TdmsChannelGroup group in file.Groups)
            {
                lines.Add("Group " + group.Name + ": " + string.Join(", ", group.Channels));
            }
            if (file.Operation == FileConflictOperation.AppendToFile)
            {
                File.AppendAllLines(path, lines);
            }
            else
            {
                File.WriteAllLines(path, lines);
            }
            if (!clearSession)
            {
                lock (running)
                {
                    stopped[configurationName] = logFiles;
                }
            }
            return Error.NoError;
        }

        public Error DownloadLogFiles(string configurationName, string[] logFiles, string localFolder, out Error[] fileErrors)
        {
            fileErrors = logFiles.Select(name =>
            {
                string source = Path.Combine(targetFolder, name);
                if (!File.Exists(source))
                {
                    return new Error(unchecked((uint)Gateway.FileNotFound), name, "The log file is not on the target.");
                }
                Directory.CreateDirectory(localFolder);
                File.Copy(source, Path.Combine(localFolder, name), true);
                return Error.NoError;
            }).ToArray();
            return Error.NoError;
        }

        public Error ClearDataLoggingSession(string configurationName)
        {
            lock (running)
            {
                return stopped.Remove(configurationName) ? Error.NoError
                    : new Error(unchecked((uint)NoSession), configurationName, "No stopped logging session.");
            }
        }
    }
}

namespace NationalInstruments.VeriStand.ClientAPI.Logging
{
    public class LogInfo
    {
        public enum trigger
        {
            TrigNone,
            SingleThreshold,
            ThresholdWindow,
        }
    }

    public enum FileConflictOperation
    {
        ReplaceFile,
        AppendToFile,
    }

    public enum TdmsPropertyDataType
    {
        String,
    }

    public class TdmsChannelGroup
    {
        internal TdmsChannelGroup(string name)
        {
            Name = name;
            Channels = new List<string>();
        }

        public string Name { get; private set; }

        public string Description { get; set; }

        internal List<string> Channels { get; private set; }

        public void AddChannel(string channelPath, string channelName)
        {
            Channels.Add(channelName == channelPath ? channelPath : channelName + " (" + channelPath + ")");
        }
    }

    public class TdmsLogFile
    {
        public TdmsLogFile(string path, FileConflictOperation operation)
        {
            Path = path;
            Operation = operation;
            Groups = new List<TdmsChannelGroup>();
            Properties = new List<KeyValuePair<string, string>>();
        }

        public string Path { get; private set; }

        public FileConflictOperation Operation { get; private set; }

        public string Description { get; set; }

        internal List<TdmsChannelGroup> Groups { get; private set; }

        internal List<KeyValuePair<string, string>> Properties { get; private set; }

        public TdmsChannelGroup AddChannelGroup(string name)
        {
            var group = new TdmsChannelGroup(name);
            Groups.Add(group);
            return group;
        }

        public void AddProperty(string name, TdmsPropertyDataType type, string value)
        {
            Properties.Add(new KeyValuePair<string, string>(name, value));
        }
    }

    public abstract class Trigger
    {
    }

    public class DefaultTrigger : Trigger
    {
        public DefaultTrigger(bool start)
        {
            Start = start;
        }

        public bool Start { get; private set; }
    }

    public class InRangeTrigger : Trigger
    {
        public InRangeTrigger(string channel, double low, double high, bool inRange)
        {
            Channel = channel;
            Low = low;
            High = high;
            InRange = inRange;
        }

        public string Channel { get; private set; }
        public double Low { get; private set; }
        public double High { get; private set; }
        public bool InRange { get; private set; }
    }

    public class SegmentingSpecification
    {
    }

    public class FootprintSegmentingSpecification : SegmentingSpecification
    {
        public FootprintSegmentingSpecification(int channel, ulong size, uint interval)
        {
            Size = size;
        }

        public ulong Size { get; private set; }
    }

    public class DataLoggingSpecification
    {
        public DataLoggingSpecification(TdmsLogFile logFile)
        {
            LogFile = logFile;
        }

        public TdmsLogFile LogFile { get; private set; }
        /// <summary>
        /// The start and stop triggers and the rate, pre- and post-trigger, retrigger and
        /// segmenting settings from here down are only stored. StopDataLoggingSession reads nothing
        /// but LogFile and CreateTemporaryLogFiles, so in this stub none of these settings changes
        /// what is written or when. The real logging service logs according to these settings.
        /// </summary>
        public Trigger StartTrigger { get; set; }
        public Trigger StopTrigger { get; set; }
        public double PreTriggerDuration { get; set; }
        public double PostTriggerDuration { get; set; }
        public bool LogDataAtTargetRate { get; set; }
        public double CustomRate { get; set; }
        public bool Retriggerable { get; set; }
        public SegmentingSpecification SegmentingSpecification { get; set; }
        public bool SegmentFileOnTrigger { get; set; }
        public bool CreateTemporaryLogFiles { get; set; }
    }
}

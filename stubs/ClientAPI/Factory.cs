// Stand-in for the client API of the test system's gateway (a host program that cannot exist
// here). Factory hands out in-process objects that keep the state of one gateway per gateway
// name in memory: the active project, the workspace and its tools, the system state, the macro
// player, logging sessions, model parameters and sequence sessions. No network is used.
using System;
using System.Collections.Generic;
using System.IO;

namespace NationalInstruments.VeriStand.ClientAPI
{
    public class Factory
    {
        /// <summary>
        /// The projects open on the gateway: none, or the one project opened last.
        /// </summary>
        public string[] GetActiveProjects(string gateway, out Error error)
        {
            Gateway g = Gateway.Get(gateway);
            error = Error.NoError;
            lock (g)
            {
                return g.ActiveProject == null ? new string[0] : new[] { g.ActiveProject.Path };
            }
        }

        /// <summary>
        /// Opens the project file on the gateway, which makes it the active project; an active
        /// project is returned as it is.
        /// </summary>
        public IProject GetIProject(string gateway, string projectPath, string userName, string password, out Error error)
        {
            Gateway g = Gateway.Get(gateway);
            lock (g)
            {
                if (g.ActiveProject != null && g.ActiveProject.Path == projectPath)
                {
                    error = Error.NoError;
                    return g.ActiveProject;
                }
                if (!File.Exists(projectPath))
                {
                    error = new Error(unchecked((uint)Gateway.FileNotFound), projectPath, "The project file does not exist.");
                    return null;
                }
                g.ActiveProject = new Project(g, projectPath);
                error = Error.NoError;
                return g.ActiveProject;
            }
        }

        public IWorkspace2 GetIWorkspace2(string gateway)
        {
            return Gateway.Get(gateway).Workspace;
        }

        /// <summary>
        /// The workspace of the host program on this machine; throws when the host program is
        /// not running (see HostProgram).
        /// </summary>
        public IWorkspace2 GetIWorkspace2()
        {
            if (!HostProgram.IsRunning)
            {
                throw new InvalidOperationException("The host program is not running.");
            }
            return Gateway.Get(string.Empty).Workspace;
        }

        public IDataLogging GetIDataLogging(string gateway)
        {
            return Gateway.Get(gateway).DataLogging;
        }

        public IMacroPlayer GetIMacroPlayer(string gateway)
        {
            return Gateway.Get(gateway).MacroPlayer;
        }

        public IModelManager2 GetIModelManager2(string gateway)
        {
            return Gateway.Get(gateway).ModelManager;
        }

        public IStimulusProfileSession GetIStimulusProfileSession(string gateway, string name, SequenceCallInfo[] calls, string description)
        {
            return new StimulusProfileSession(calls);
        }
    }

    /// <summary>
    /// The in-memory state of one gateway. An empty name and "localhost" are the same gateway.
    /// </summary>
    internal class Gateway
    {
        internal const int FileNotFound = -307600 - 10;
        private static readonly Dictionary<string, Gateway> gateways = new Dictionary<string, Gateway>(StringComparer.OrdinalIgnoreCase);

        internal Gateway()
        {
            Workspace = new Workspace(this);
            DataLogging = new DataLogging();
            MacroPlayer = new MacroPlayer();
            ModelManager = new ModelManager();
        }

        internal Project ActiveProject { get; set; }

        internal Workspace Workspace { get; private set; }

        internal DataLogging DataLogging { get; private set; }

        internal MacroPlayer MacroPlayer { get; private set; }

        internal ModelManager ModelManager { get; private set; }

        internal static Gateway Get(string name)
        {
            name = string.IsNullOrEmpty(name) ? "localhost" : name;
            lock (gateways)
            {
                Gateway gateway;
                if (!gateways.TryGetValue(name, out gateway))
                {
                    gateways.Add(name, gateway = new Gateway());
                }
                return gateway;
            }
        }
    }

    /// <summary>
    /// Tells whether the host program runs on this machine: the host program stand-in keeps a
    /// file named host.running in its installation folder while it runs.
    /// </summary>
    public static class HostProgram
    {
        public const string RunningFileName = "host.running";

        public static bool IsRunning
        {
            get { return File.Exists(Path.Combine(Internal.DirectoryUtilities.InstallationDirectory, RunningFileName)); }
        }
    }
}

// Stand-in for the project and workspace objects of the test system's gateway client API: a
// project that opens and closes its workspace and tools and connects, deploys and runs its
// system definition, with the state kept in memory.
using System;
using System.IO;

namespace NationalInstruments.VeriStand.ClientAPI
{
    public delegate void DOnSystemStateChange(byte state);

    public enum NativeSystemState : byte
    {
        Undeployed = 0,
        Connected = 1,
        Deployed = 2,
        Running = 3,
    }

    public interface IProject
    {
        bool Visible { get; set; }
        Error Close();
        Error OpenWorkspace();
        Error CloseWorkspace();
        Error OpenTool(string toolPath);
        Error Connect();
        Error Deploy();
        Error Disconnect();
        Error Run();
        Error Undeploy();
        Error SendToolMessage(string toolPath, string command, string data, uint timeout, out string response);
    }

    public interface IWorkspace2
    {
        event DOnSystemStateChange OnSystemStateChange;
        Error StopDataLogging(string configurationName);
    }

    internal class Project : IProject
    {
        internal const int NotOpen = -307600 - 11;
        private readonly Gateway gateway;
        private bool workspaceOpen;
        private string openTool;

        internal Project(Gateway gateway, string path)
        {
            this.gateway = gateway;
            Path = path;
        }

        internal string Path { get; private set; }

        public bool Visible { get; set; }

        public Error Close()
        {
            lock (gateway)
            {
                if (gateway.ActiveProject != this)
                {
                    return Fail("The project is not open.");
                }
                gateway.ActiveProject = null;
                workspaceOpen = false;
                openTool = null;
            }
            return gateway.Workspace.SetState(NativeSystemState.Undeployed);
        }

        /// <summary>
        /// In this stub opening the workspace only sets a flag, while the real project opens the
        /// workspace window.
        /// </summary>
        public Error OpenWorkspace()
        {
            workspaceOpen = true;
            return Error.NoError;
        }

        public Error CloseWorkspace()
        {
            if (!workspaceOpen)
            {
                return Fail("The workspace is not open.");
            }
            workspaceOpen = false;
            openTool = null;
            return Error.NoError;
        }

        public Error OpenTool(string toolPath)
        {
            if (!File.Exists(toolPath))
            {
                return new Error(unchecked((uint)Gateway.FileNotFound), toolPath, "The workspace tool does not exist.");
            }
            workspaceOpen = true;
            openTool = toolPath;
            return Error.NoError;
        }

        /// <summary>
        /// Connect, Deploy, Disconnect and Undeploy only set the workspace state and raise
        /// OnSystemStateChange here; no target is reached, unlike the real project, which connects
        /// to its targets and deploys the system definition to them.
        /// </summary>
        public Error Connect()
        {
            return gateway.Workspace.SetState(NativeSystemState.Connected);
        }

        public Error Deploy()
        {
            return gateway.Workspace.SetState(NativeSystemState.Deployed);
        }

        public Error Run()
        {
            return gateway.Workspace.State < NativeSystemState.Deployed ? Fail("The system is not deployed.")
                : gateway.Workspace.SetState(NativeSystemState.Running);
        }

        public Error Disconnect()
        {
            return gateway.Workspace.SetState(NativeSystemState.Undeployed);
        }

        public Error Undeploy()
        {
            return gateway.Workspace.SetState(NativeSystemState.Undeployed);
        }

        /// <summary>
        /// A tool that is open answers a message with the command and its data.
        /// </summary>
        public Error SendToolMessage(string toolPath, string command, string data, uint timeout, out string response)
        {
            if (openTool != toolPath)
            {
                response = string.Empty;
                return Fail("The workspace tool is not open.");
            }
            response = command + ":" + data;
            return Error.NoError;
        }

        private static Error Fail(string message)
        {
            return new Error(unchecked((uint)NotOpen), message);
        }
    }

    internal class Workspace : IWorkspace2
    {
        private readonly Gateway gateway;

        internal Workspace(Gateway gateway)
        {
            this.gateway = gateway;
        }

        public event DOnSystemStateChange OnSystemStateChange;

        internal NativeSystemState State { get; private set; }

        internal Error SetState(NativeSystemState state)
        {
            State = state;
            OnSystemStateChange?.Invoke((byte)state);
            return Error.NoError;
        }

        public Error StopDataLogging(string configurationName)
        {
            string[] files;
            return gateway.DataLogging.StopDataLoggingSession(configurationName, out files);
        }
    }
}

// Stand-in for the macro player of the test system's gateway client API. A macro file holds one
// recorded action a line; playing it takes one tick (10 ms, none when played as fast as
// possible) a line on a background thread, and raises OnMacroComplete once when the last line is
// done or playing is stopped.
using System;
using System.IO;
using System.Threading;

namespace NationalInstruments.VeriStand.ClientAPI
{
    public delegate void DOnMacroComplete();

    public delegate void DOnMacroErrorMessage(uint errorCode, string errorText);

    public enum PlayModeEnum
    {
        RealTime,
        AsFastAsPossible,
    }

    public enum PlayStateEnum
    {
        Stopped,
        Playing,
        Paused,
    }

    public interface IMacroPlayer
    {
        event DOnMacroComplete OnMacroComplete;
        event DOnMacroErrorMessage OnMacroErrorMessage;
        Error LoadMacro(string path);
        Error PlayMacro(PlayModeEnum mode);
        PlayStateEnum PlayState();
        Error PausePlaying();
        Error ResumePlaying();
        Error StopPlaying();
    }

    internal class MacroPlayer : IMacroPlayer
    {
        internal const string Extension = ".nivsmacro";
        internal const int NotAMacro = -307750;
        private readonly object sync = new object();
        private string[] lines = new string[0];
        private PlayStateEnum state = PlayStateEnum.Stopped;
        private int run;

        public event DOnMacroComplete OnMacroComplete;

        public event DOnMacroErrorMessage OnMacroErrorMessage;

        public Error LoadMacro(string path)
        {
            if (!File.Exists(path))
            {
                return new Error(unchecked((uint)Gateway.FileNotFound), path, "The macro file does not exist.");
            }
            if (!string.Equals(Path.GetExtension(path), Extension, StringComparison.OrdinalIgnoreCase))
            {
                return new Error(unchecked((uint)NotAMacro), path, "The file is not a macro.");
            }
            lines = File.ReadAllLines(path);
            return Error.NoError;
        }

        public Error PlayMacro(PlayModeEnum mode)
        {
            int thisRun;
            lock (sync)
            {
                state = PlayStateEnum.Playing;
                thisRun = ++run;
            }
            string[] macro = lines;
            new Thread(() =>
            {
                for (int i = 0; i < macro.Length; i++)
                {
                    while (PlayState() == PlayStateEnum.Paused)
                    {
                        Thread.Sleep(5);
                    }
                    if (run != thisRun || PlayState() == PlayStateEnum.Stopped)
                    {
                        return;
                    }
                    // Each line only waits here and no recorded action is carried out, whereas the
                    // real player replays every recorded action; OnMacroErrorMessage is never
                    // raised in this stub.
                    if (mode == PlayModeEnum.RealTime)
                    {
                        Thread.Sleep(10);
                    }
                }
                Complete(thisRun);
            }) { IsBackground = true }.Start();
            return Error.NoError;
        }

        public PlayStateEnum PlayState()
        {
            lock (sync)
            {
                return state;
            }
        }

        public Error PausePlaying()
        {
            return Move(PlayStateEnum.Playing, PlayStateEnum.Paused);
        }

        public Error ResumePlaying()
        {
            return Move(PlayStateEnum.Paused, PlayStateEnum.Playing);
        }

        public Error StopPlaying()
        {
            Complete(run);
            return Error.NoError;
        }

        private Error Move(PlayStateEnum from, PlayStateEnum to)
        {
            lock (sync)
            {
                if (state != from)
                {
                    return new Error(unchecked((uint)NotAMacro - 1), "The macro is not " + from.ToString().ToLowerInvariant() + ".");
                }
                state = to;
            }
            return Error.NoError;
        }

        private void Complete(int thisRun)
        {
            lock (sync)
            {
                if (run != thisRun || state == PlayStateEnum.Stopped)
                {
                    return;
                }
                state = PlayStateEnum.Stopped;
            }
            OnMacroComplete?.Invoke();
        }
    }
}

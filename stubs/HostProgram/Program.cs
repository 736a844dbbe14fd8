// Stand-in for the host program of the test system that the launch step starts from the
// installation folder; the program itself is not rebuilt. While it runs it keeps the file
// host.running in its own folder, which is what the gateway client stand-in (Factory,
// HostProgram) looks for. It ends when that file is deleted, or after the number of seconds given
// as its first argument (default 300).
using System;
using System.IO;
using System.Threading;

namespace HostProgramStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string marker = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host.running");
            int seconds = args.Length > 0 ? int.Parse(args[0]) : 300;
            File.WriteAllText(marker, System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (File.Exists(marker) && DateTime.Now < end)
            {
                Thread.Sleep(100);
            }
            File.Delete(marker);
            return 0;
        }
    }
}

// Stand-in for the scanner host's Common library (Report, Tracker): the host's message log.
// Messages go to the console and to Log; Quiet keeps them off the console.
using System;
using System.Collections.Generic;

namespace Common
{
    public static class Report
    {
        [ThreadStatic] private static int quiet;

        /// <summary>Every message reported, as "Error: ...", "Warning: ..." or "Info: ...".</summary>
        public static readonly List<string> Log = new List<string>();

        public static event Action<string> Reported;

        private static void Write(string kind, string message, object[] args)
        {
            if (args != null && args.Length > 0) message = string.Format(message, args);
            var line = kind + ": " + message;
            lock (Log) Log.Add(line);
            if (quiet == 0) Console.WriteLine(line);
            Reported?.Invoke(line);
        }

        public static bool Error(string message, params object[] args)
        {
            Write("Error", message, args);
            return false;
        }

        public static bool Warning(string message, params object[] args)
        {
            Write("Warning", message, args);
            return true;
        }

        public static bool Info(string message, params object[] args)
        {
            Write("Info", message, args);
            return true;
        }

        public class Quiet : IDisposable
        {
            public Quiet() { quiet++; }
            public void Dispose() { quiet--; }
        }
    }

    /// <summary>Traces a call and its arguments (the host's profiler); nothing to do here.</summary>
    public class Tracker : IDisposable
    {
        public Tracker(params object[] args) { }
        public void Dispose() { }
    }
}

// Example host for the scanner plug-ins (the host program is not in the repo): it loads the plug-ins
// found beside it as the host does, keeps a UI thread for their windows, and runs their jobs by command.
// Commands come from the arguments (one command line each) or, with none, from standard input.
// A plug-in's commands live in a static class named <Something>Commands with a static Register()
// method that calls Program.Add(...) for each of its commands; Program finds and calls it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Common;
using PluggableScannerBase;

namespace ScannerHost
{
    public static class Program
    {
        private class Command
        {
            public string usage, help;
            public Func<string[], bool> run;
        }

        private static readonly SortedDictionary<string, Command> commands = new SortedDictionary<string, Command>();

        /// <summary>The plug-ins loaded from the host's folder.</summary>
        public static readonly List<Plugin> plugins = new List<Plugin>();

        /// <summary>Adds a command: its name, its arguments (for help), what it does, and the job (false = failed).</summary>
        public static void Add(string name, string usage, string help, Func<string[], bool> run)
        {
            commands[name] = new Command { usage = usage, help = help, run = run };
        }

        [STAThread]
        public static int Main(string[] args)
        {
            Add("help", "", "lists the commands", a =>
            {
                foreach (var c in commands) Console.WriteLine("  {0} {1}\n      {2}", c.Key, c.Value.usage, c.Value.help);
                return true;
            });
            Add("plugins", "", "lists the loaded plug-ins", a =>
            {
                foreach (var p in plugins) Console.WriteLine("  {0} ({1})", p.friendlyID, p.GetType().FullName);
                return true;
            });
            Add("wait", "MILLISECONDS", "waits (to look at the projector or the windows)", a =>
            {
                Thread.Sleep(int.Parse(a[0]));
                return true;
            });
            plugins.AddRange(LoadPlugins<Plugin>());
            foreach (var t in typeof(Program).Assembly.GetTypes().Where(t => t.Name.EndsWith("Commands")))
                t.GetMethod("Register", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(null, null);

            // The host's UI thread: plug-in windows (the projector) are made and drawn on it.
            var ui = new Form { ShowInTaskbar = false, WindowState = FormWindowState.Minimized, Opacity = 0 };
            var failures = 0;
            ui.Load += (s, e) =>
            {
                EngineHandler.uiControl = ui;
                var worker = new Thread(() =>
                {
                    var lines = args.Length > 0 ? args : ReadLines(Console.In);
                    foreach (var line in lines)
                        if (!Run(line)) failures++;
                    foreach (var p in plugins) p.Exit();
                    ui.BeginInvoke(new Action(ui.Close));
                });
                worker.Start();
            };
            Application.Run(ui);
            return failures == 0 ? 0 : 1;
        }

        private static IEnumerable<string> ReadLines(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null) yield return line;
        }

        /// <summary>Runs one command line; prints "ok" or "failed".</summary>
        public static bool Run(string line)
        {
            var words = Split(line);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            Console.WriteLine("> " + line);
            Command c;
            if (!commands.TryGetValue(words[0], out c))
            {
                Console.WriteLine("unknown command: {0} (try help)", words[0]);
                return false;
            }
            bool ok;
            try
            {
                ok = c.run(words.Skip(1).ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                ok = false;
            }
            Console.WriteLine(ok ? "ok" : "failed");
            return ok;
        }

        /// <summary>Splits a command line into words; "double quotes" keep spaces.</summary>
        private static string[] Split(string line)
        {
            var words = new List<string>();
            var inQuotes = false;
            var word = new System.Text.StringBuilder();
            foreach (var ch in line.Trim() + " ")
            {
                if (ch == '"') inQuotes = !inQuotes;
                else if (ch == ' ' && !inQuotes)
                {
                    if (word.Length > 0) words.Add(word.ToString());
                    word.Clear();
                }
                else word.Append(ch);
            }
            return words.ToArray();
        }

        /// <summary>Loads the plug-ins as the host does: one of every T type of the assemblies beside the host.</summary>
        internal static List<T> LoadPlugins<T>()
        {
            var found = new List<T>();
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (var t in types.Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract))
                    found.Add((T)Activator.CreateInstance(t));
            }
            return found;
        }
    }
}

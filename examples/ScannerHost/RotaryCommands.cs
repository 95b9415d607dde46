// Commands of the example host for the rotary table plug-ins (PluginRotaryInterface.PluginRotary,
// e.g. 017 PluginRotaryMoons): the host loads them from the assemblies beside it, as it does its plug-ins.
// A rotary ID is "pluginID::device", as the "rotaries" command lists them.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PluginRotaryInterface;

namespace ScannerHost
{
    internal static class RotaryCommands
    {
        /// <summary>
        /// This list is filled once in Register, and Of searches it by pluginID.
        /// </summary>
        private static readonly List<PluginRotary> rotaryPlugins = new List<PluginRotary>();
        /// <summary>
        /// Holds the latest move started by rotary-start. A new rotary-start replaces it without
        /// waiting, and rotary-stop waits on it.
        /// </summary>
        private static Task<bool> move;

        public static void Register()
        {
            // Main calls Register before reading any command line, so the list is complete by the
            // time the first command runs.
            rotaryPlugins.AddRange(Program.LoadPlugins<PluginRotary>());

            Program.Add("rotaries", "", "lists the rotary tables whose drive answers", a =>
            {
                foreach (var p in rotaryPlugins)
                    foreach (var id in p.rotaryIDs) Console.WriteLine("  " + id);
                return true;
            });
            Program.Add("rotary-connected", "ID", "tells whether the rotary table is connected", a =>
            {
                // The whole "pluginID::device" string goes to the plug-in. Of uses only the part
                // before "::".
                var ok = Of(a[0]).IsConnected(a[0]);
                Console.WriteLine("  connected: " + ok);
                return ok;
            });
            Program.Add("rotary-motors", "ID", "prints the number of motors", a =>
            {
                int motors;
                // The out value is printed even when the call fails. Only the return value reports
                // the failure.
                var ok = Of(a[0]).GetNumMotors(a[0], out motors);
                Console.WriteLine("  motors: " + motors);
                return ok;
            });
            Program.Add("rotary-step", "ID MOTOR", "prints the motor's current step", a =>
            {
                int step;
                var ok = Of(a[0]).GetCurrStep(a[0], int.Parse(a[1]), out step);
                Console.WriteLine("  step: " + step);
                return ok;
            });
            Program.Add("rotary-turn", "ID MOTOR [STEPS]", "sets (with STEPS) and prints the motor's steps per turn", a =>
            {
                var p = Of(a[0]);
                int motor = int.Parse(a[1]), steps;
                // With STEPS, a failed set returns false before any read-back is printed.
                if (a.Length > 2 && !p.SetStepsPerTurn(a[0], motor, int.Parse(a[2]))) return false;
                var ok = p.GetStepsPerTurn(a[0], motor, out steps);
                Console.WriteLine("  steps per turn: " + steps);
                return ok;
            });
            Program.Add("rotary-speed", "ID MOTOR [SPEED]", "sets (with SPEED) and prints the motor's maximum speed", a =>
            {
                var p = Of(a[0]);
                int motor = int.Parse(a[1]);
                double speed;
                // Parsed with the invariant culture, so 2.5 needs a dot whatever the locale.
                if (a.Length > 2 && !p.SetMaxSpeed(a[0], motor, double.Parse(a[2], CultureInfo.InvariantCulture))) return false;
                var ok = p.GetMaxSpeed(a[0], motor, out speed);
                Console.WriteLine("  speed: " + speed.ToString(CultureInfo.InvariantCulture));
                return ok;
            });
            Program.Add("rotary-move", "ID MOTOR STEPS", "moves the motor by STEPS and waits until it is done", a =>
                Of(a[0]).Move(a[0], int.Parse(a[1]), int.Parse(a[2])));
            Program.Add("rotary-start", "ID MOTOR STEPS", "starts moving the motor by STEPS (see rotary-stop)", a =>
            {
                var p = Of(a[0]);
                // The move runs on a pool task so later lines such as wait or rotary-stop can run
                // meanwhile. A bad number only throws inside the task, and Result rethrows it in
                // rotary-stop.
                move = Task.Run(() => p.Move(a[0], int.Parse(a[1]), int.Parse(a[2])));
                return true;
            });
            Program.Add("rotary-stop", "", "stops every rotary table; waits for the move that rotary-start began", a =>
            {
                foreach (var p in rotaryPlugins) p.Stop();
                // Stop goes to every plug-in, not only the moving one. Result blocks until the
                // started move ends. move is never cleared, so a second rotary-stop repeats the
                // same result.
                return move == null || move.Result;
            });
            Program.Add("rotary-settings", "PLUGIN", "prints and saves the settings of a rotary plug-in", a =>
            {
                // This command takes a bare plug-in ID. Of accepts it because a string without
                // "::" splits to itself.
                ApplicationSettingsBase settings = Of(a[0]).settings;
                foreach (SettingsProperty s in settings.Properties)
                {
                    var v = settings[s.Name];
                    // int[] values print comma-joined, for example 100,200. Other values print
                    // through their ToString.
                    Console.WriteLine("  {0} = {1}", s.Name, v is int[] ? string.Join(",", (int[])v) : v);
                }
                settings.Save();
                return true;
            });
        }

        /// <summary>The plug-in of a rotary ID ("pluginID::device") or of a plug-in ID.</summary>
        private static PluginRotary Of(string id)
        {
            // Only the text before the first "::" counts, so "abc::dev1" looks up plug-in "abc".
            var pluginID = id.Split(new[] { "::" }, StringSplitOptions.None)[0];
            var p = rotaryPlugins.FirstOrDefault(r => r.pluginID == pluginID);
            // An unknown plug-in throws here, and Program.Run prints the exception and reports the
            // command as failed.
            if (p == null) throw new ArgumentException("no rotary plug-in " + pluginID);
            return p;
        }
    }
}

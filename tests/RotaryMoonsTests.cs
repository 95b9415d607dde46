/*
 * Runs the rotary plugin's tests against two pseudo-terminal lines made by socat: one whose far
 * end runs RotaryDrive.exe under mono, and one whose far end is cat, which only echoes. The class
 * fixture creates those lines and one plugin instance, which every test in the class shares. On
 * dispose it kills the socat processes and deletes the links. Tests that change a max speed
 * restore the old value and save settings in finally, so later tests start from the stored speed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace RetroScan.Tests
{
    /// <summary>Starts the stand-in drive (stubs/RotaryDrive) behind a socat pty linked to a /dev/ttyUSB name,
    /// and a second line whose far end only echoes; stops both at the end.</summary>
    public sealed class RotaryDriveLines : IDisposable
    {
        public const string DrivePort = "/dev/ttyUSB70", EchoPort = "/dev/ttyUSB71";
        public readonly PluginRotaryMoons.PluginRotaryMoons Plugin = new PluginRotaryMoons.PluginRotaryMoons();
        readonly List<Process> lines = new List<Process>();

        public RotaryDriveLines()
        {
            string drive = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RotaryDrive.exe");
            Start(DrivePort, "EXEC:mono " + drive);
            Start(EchoPort, "EXEC:cat");
        }

        /// <summary>
        /// An ID is the plugin's pluginID, then "::", then the port, e.g. pluginID +
        /// "::/dev/ttyUSB70".
        /// </summary>
        public string ID(string port) => Plugin.pluginID + "::" + port;

        void Start(string port, string farEnd)
        {
            // Removing a link left from an earlier run keeps the wait below from seeing a stale
            // file and going on before socat has made the new link.
            File.Delete(port);
            // raw,echo=0 makes the pty pass bytes unchanged and not echo them itself, so the echo
            // line's answers come only from cat.
            var socat = Process.Start(new ProcessStartInfo("socat", $"PTY,link={port},raw,echo=0 \"{farEnd}\"") { UseShellExecute = false });
            lines.Add(socat);
            // Waits at most 50 × 100 ms = 5 s for the link; if it never appears, the constructor
            // still returns without error.
            for (int i = 0; i < 50 && !File.Exists(port); i++) Thread.Sleep(100);
        }

        public void Dispose()
        {
            // Kill on a process that has already exited throws InvalidOperationException; catching
            // it lets the remaining lines still be stopped.
            foreach (var p in lines) { try { p.Kill(); p.WaitForExit(); } catch (InvalidOperationException) { } }
            File.Delete(DrivePort);
            File.Delete(EchoPort);
        }
    }

    public class RotaryMoonsTests : IClassFixture<RotaryDriveLines>
    {
        readonly PluginRotaryMoons.PluginRotaryMoons plugin;
        readonly string id, echo;

        public RotaryMoonsTests(RotaryDriveLines lines)
        {
            plugin = lines.Plugin;
            id = lines.ID(RotaryDriveLines.DrivePort);
            echo = lines.ID(RotaryDriveLines.EchoPort);
        }

        [Fact]
        public void ListsOnlyThePortWhoseDriveAnswers()
        {
            Assert.Equal(new List<string> { id }, plugin.rotaryIDs);
            Assert.True(plugin.IsConnected(id));
            Assert.False(plugin.IsConnected(echo));
        }

        [Fact]
        public void HasFourMotors()
        {
            Assert.True(plugin.GetNumMotors(id, out int motors));
            Assert.Equal(4, motors);
        }

        [Fact]
        public void StepsPerTurnAreKeptPerMotor()
        {
            Assert.True(plugin.SetStepsPerTurn(id, 2, 3600));
            Assert.True(plugin.SetStepsPerTurn(id, 4, 7200));
            Assert.True(plugin.GetStepsPerTurn(id, 2, out int steps));
            Assert.Equal(3600, steps);
            // Motors 5 and 0 lie outside the four the drive reports, so both calls must fail.
            Assert.False(plugin.SetStepsPerTurn(id, 5, 100));
            Assert.False(plugin.GetStepsPerTurn(id, 0, out steps));
        }

        [Fact]
        public void SpeedSetsHowFastTheDriveMoves()
        {
            Assert.True(plugin.GetMaxSpeed(id, 1, out double old));
            try
            {
                Assert.True(plugin.SetMaxSpeed(id, 1, 0.05)); // 1000 steps/s on the stand-in drive
                Assert.True(plugin.GetMaxSpeed(id, 1, out double speed));
                Assert.Equal(0.05, speed);
                var clock = Stopwatch.StartNew();
                Assert.True(plugin.Move(id, 1, 800));
                // 800 steps at 1000 steps/s take at least 800 ms, so this shows Move returns only
                // after the motion ends.
                Assert.True(clock.ElapsedMilliseconds >= 800, clock.ElapsedMilliseconds + " ms");
            }
            finally { plugin.SetMaxSpeed(id, 1, old); plugin.settings.Save(); }
        }

        [Fact]
        public void CurrentStepFollowsMovesWithinATurn()
        {
            Assert.True(plugin.SetStepsPerTurn(id, 2, 3600));
            Assert.True(plugin.GetCurrStep(id, 2, out int before));
            Assert.True(plugin.Move(id, 2, 3000));
            Assert.True(plugin.Move(id, 2, 3000));
            Assert.True(plugin.GetCurrStep(id, 2, out int after));
            // Each move wraps within a turn: with before = 0, the first move gives 3000, and the
            // second gives 6000 % 3600 = 2400.
            Assert.Equal(((before + 3000) % 3600 + 3000) % 3600, after);
            Assert.False(plugin.GetCurrStep(id, 5, out after));
        }

        [Fact]
        public async Task StopEndsAMoveAndTheStepsDoneCount()
        {
            const int turn = 1000000, steps = 100000;
            Assert.True(plugin.SetStepsPerTurn(id, 3, turn));
            Assert.True(plugin.GetCurrStep(id, 3, out int before));
            Assert.True(plugin.GetMaxSpeed(id, 1, out double old));
            try
            {
                plugin.SetMaxSpeed(id, 1, 0.5); // 10000 steps/s: 10 s for the whole move
                var move = Task.Run(() => plugin.Move(id, 3, steps));
                // Stopping after 0.7 s of a 10 s move, Move must return within the 3 s that
                // WhenAny allows.
                await Task.Delay(700);
                plugin.Stop();
                Assert.Same(move, await Task.WhenAny(move, Task.Delay(3000)));
                Assert.True(await move);
            }
            finally { plugin.SetMaxSpeed(id, 1, old); plugin.settings.Save(); }
            Assert.True(plugin.GetCurrStep(id, 3, out int after));
            // The double modulo keeps the count non-negative across a wrap: before 999000, after
            // 6000 gives (-993000 % 1000000 + 1000000) % 1000000 = 7000.
            int done = ((after - before) % turn + turn) % turn;
            // A count strictly between 0 and steps shows the move both started and was cut short.
            Assert.InRange(done, 1, steps - 1);
        }
    }
}

/*
 * Checks four built programs by running each under Mono, or hosting the update window on the UI
 * thread, and then inspecting console output, window controls or a call log. Each test works in
 * its own temporary folder from NewFolder, which Run uses as the working directory. The driver
 * tests copy msiexec.exe into that folder and pass a log path through MSIEXEC_LOG. They then read
 * exactly one tab-separated line from that log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RetroScan.Tests
{
    /// <summary>004 UpdatorGUI3, 011 UpdatorConsole3, 016 DriverUninstall, 018 DriverInstall.</summary>
    public class UpdatorAndDriverTests
    {
        /// <summary>
        /// The built programs and msiexec.exe are taken from the test assembly's own base
        /// directory.
        /// </summary>
        static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;

        static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no dashes, so every call gets a fresh
            // folder; nothing deletes it afterwards.
            var folder = Path.Combine(Path.GetTempPath(), "updator-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Runs a built program under Mono as a user starts it; returns its output.</summary>
        static string Run(string program, string arguments, string workingDirectory, string msiexecLog = null)
        {
            // Only the program path is quoted, so spaces in BinFolder stay in one argument; the
            // arguments string is appended as given.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(BinFolder, program) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = workingDirectory,
            };
            // The variable is set only when a log path is supplied; otherwise the child inherits
            // the parent's environment unchanged.
            if (msiexecLog != null) info.Environment["MSIEXEC_LOG"] = msiexecLog;
            using (var process = Process.Start(info))
            {
                // Output is read to the end before waiting, so the child cannot stall on a full
                // pipe; the test fails if it has not exited within 60 seconds.
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return output;
            }
        }

        [Fact]
        public void ConsoleWritesFirmwareAndReportsAMissingFile()
        {
            var folder = NewFolder();
            // The four bytes sum to 1 + 2 + 3 + 250 = 256, which is 00000100 as eight hex digits,
            // matching the expected checksum.
            File.WriteAllBytes(Path.Combine(folder, "camera.fw"), new byte[] { 1, 2, 3, 250 });

            var output = Run("UpdatorConsole3.exe", "camera.fw -O", folder);
            Assert.Contains("Camera type: Ladybug head", output);
            Assert.Contains("Wrote 4 bytes, checksum 00000100", output);
            Assert.EndsWith("Update was successful.", output.TrimEnd());

            // The same folder is reused, and it holds no missing.fw.
            output = Run("UpdatorConsole3.exe", "missing.fw", folder);
            Assert.Contains("Cannot open firmware file missing.fw", output);
            Assert.EndsWith("Update was unsuccessful.", output.TrimEnd());
        }

        [Fact]
        public void WindowShowsMessagesProgressAndResult()
        {
            var firmware = Path.Combine(NewFolder(), "camera.fw");
            File.WriteAllBytes(firmware, new byte[5000]);
            MainProgramTests.OnUi(() =>
            {
                using (var window = new UpdatorGUI3.UpdatorWindow())
                {
                    // The search covers nested containers, and Single throws unless exactly one
                    // control has the name.
                    T Find<T>(string name) where T : Control => (T)window.Controls.Find(name, true).Single();
                    var update = Find<Button>("updateButton");
                    var messages = Find<ListBox>("messageListBox");
                    window.Show();

                    string RunUpdate(string path)
                    {
                        Find<TextBox>("firmwareTextBox").Text = path;
                        update.PerformClick();
                        // A disabled button right after the click shows the update is still
                        // running; the loop pumps events until it is enabled again.
                        Assert.False(update.Enabled);
                        var until = DateTime.Now.AddSeconds(30);
                        while (!update.Enabled && DateTime.Now < until) Application.DoEvents();
                        // Joining with "\n" lets the second run be compared as exact two-line
                        // text.
                        return string.Join("\n", messages.Items.Cast<string>());
                    }

                    var shown = RunUpdate(firmware);
                    Assert.Contains("Reading firmware " + firmware + " (5000 bytes)", shown);
                    Assert.EndsWith("Update was successful.", shown);
                    Assert.Equal(100, Find<ProgressBar>("globalProgressBar").Value);
                    Assert.Equal(100, Find<ProgressBar>("currentProgressBar").Value);
                    Assert.Equal("Update was successful.", Find<Label>("actionLabel").Text);

                    shown = RunUpdate(firmware + ".missing");
                    // Exact equality means the list holds only this run's two messages, not those
                    // from the first run.
                    Assert.Equal("Cannot open firmware file " + firmware + ".missing\nUpdate was unsuccessful.", shown);
                    window.Close();
                }
            });
        }

        [Fact]
        public void DriverInstallAsksTheInstallerToInstallTheDriverPackage()
        {
            var folder = NewFolder();
            File.Copy(Path.Combine(BinFolder, "msiexec.exe"), Path.Combine(folder, "msiexec.exe"));
            var log = Path.Combine(folder, "msiexec.log");

            Run("DriverInstall.exe", "", folder, log);

            // Single demands exactly one logged call; field 0 holds the action and target, and
            // field 1 holds the options.
            var call = File.ReadAllLines(log).Single().Split('\t');
            Assert.Equal("install flycapture2_x64.msi", call[0]);
            Assert.Contains("/quiet", call[1]);
            Assert.Contains("ADDLOCAL=RunTimeLibs,PGRUsbDriver", call[1]);
        }

        [Fact]
        public void DriverUninstallRemovesTheProductAndItsStartMenuFolder()
        {
            // Mono has no Start Menu folder (""), so the program's folder is looked for in the working directory.
            var folder = NewFolder();
            File.Copy(Path.Combine(BinFolder, "msiexec.exe"), Path.Combine(folder, "msiexec.exe"));
            var log = Path.Combine(folder, "msiexec.log");
            Directory.CreateDirectory(Path.Combine(folder, "Northwind Imaging", "RetroScan HD"));
            File.WriteAllText(Path.Combine(folder, "Northwind Imaging", "RetroScan HD", "RetroScan HD.lnk"), "");
            // An unrelated vendor folder checks that only the matching folder is removed.
            Directory.CreateDirectory(Path.Combine(folder, "Other Vendor"));

            Run("DriverUninstall.exe", "", folder, log);

            Assert.Equal("remove {92A65AE4-5BB1-465C-863E-2CCEBC8E8E0D}", File.ReadAllLines(log).Single().Split('\t')[0]);
            Assert.False(Directory.Exists(Path.Combine(folder, "Northwind Imaging")));
            Assert.True(Directory.Exists(Path.Combine(folder, "Other Vendor")));
        }
    }
}

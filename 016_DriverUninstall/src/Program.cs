/*
 * Uninstalls one Windows Installer product through msiexec, waits for it to finish, then deletes a
 * Start Menu subfolder and returns the installer's exit code as this program's own.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DriverUninstall {
    class Program {
        static int Main() {
            ProcessStartInfo procInfo
                = new ProcessStartInfo(
                    @"msiexec.exe",
                    "/x {92A65AE4-5BB1-465C-863E-2CCEBC8E8E0D}")
                {
                    CreateNoWindow = false,
                    WorkingDirectory = ".",
                    WindowStyle = ProcessWindowStyle.Normal
                };

            int exitCode;
            using (Process proc = Process.Start(procInfo)) {
                // ExitCode can only be read after the process has exited, so the wait must come
                // first.
                proc.WaitForExit();
                exitCode = proc.ExitCode;
            }
            // The folder is removed whatever the exit code was, even if the uninstall failed or
            // was cancelled.
            RemoveShortcutFolder("Northwind Imaging");

            return exitCode;
        }

        /// <summary>
        ///  Root folders being removed should be "Northwind Imaging"
        /// </summary>
        /// <param name="folder">only the leaf folder name</param>
        static void RemoveShortcutFolder(string folder) {
            // SpecialFolder.StartMenu resolves to the current user's Start Menu, not the all-users
            // one.
            folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), folder);
            try {
                if (Directory.Exists(folder)) {
                    // The recursive delete also removes the shortcuts inside. Any failure is
                    // swallowed, so the installer's exit code is still returned.
                    Directory.Delete(folder, true);
                }
            }
            catch (IOException) {
            }
            catch (UnauthorizedAccessException) {
            }
            catch (ArgumentException) {
            }
        }
    }
}

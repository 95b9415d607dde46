/*
 * Silently installs the runtime libraries and USB driver from the x64 MSI through msiexec, then
 * waits for the installer to exit.
 */
using System.Diagnostics;

namespace DriverInstall {
	class Program {
		static void Main() {
			// The relative MSI file name resolves against the process's current directory, because
			// WorkingDirectory is ".".
			var p = new ProcessStartInfo("msiexec.exe", @"/quiet /i flycapture2_x64.msi ADDLOCAL=RunTimeLibs,PGRUsbDriver USINGUSB=1 PGRUSB_DRIVER=1 DISABLE_IDLESTATE=0") {
				CreateNoWindow = true,
				WorkingDirectory = ".",
				WindowStyle = ProcessWindowStyle.Hidden,
			};

			using (var proc = Process.Start(p)) {
				proc.WaitForExit();
			}
		}
	}
}

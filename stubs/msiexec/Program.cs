// Stand-in for the Windows Installer program msiexec.exe (the system installer; nothing is installed here).
// Records each install (/i PACKAGE) or removal (/x PRODUCT) it is asked for as one line of the log
// named by the environment variable MSIEXEC_LOG (default: msiexec.log in the temp folder), and exits 0.
using System;
using System.IO;

namespace msiexec
{
    static class Program
    {
        static int Main(string[] args)
        {
            string action = "other", target = "";
            for (int i = 0; i < args.Length; i++)
            {
                string option = args[i].ToLowerInvariant().Replace('-', '/');
                if ((option == "/i" || option == "/package") && i + 1 < args.Length)
                {
                    action = "install";
                    target = args[i + 1];
                }
                else if ((option == "/x" || option == "/uninstall") && i + 1 < args.Length)
                {
                    action = "remove";
                    target = args[i + 1];
                }
            }
            string log = Environment.GetEnvironmentVariable("MSIEXEC_LOG");
            if (string.IsNullOrEmpty(log))
            {
                log = Path.Combine(Path.GetTempPath(), "msiexec.log");
            }
            File.AppendAllText(log, action + " " + target + "\t" + string.Join(" ", args) + Environment.NewLine);
            return 0;
        }
    }
}

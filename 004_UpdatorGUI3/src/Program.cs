/*
 * Shows the updater window, but first checks a named mutex so that a second running copy asks the
 * user whether to continue before opening another window.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace UpdatorGUI3
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            bool createdNew = true;
            // createdNew comes back false when another process already holds the mutex named
            // "UpdatorGUI3"; the using block keeps it held until Application.Run returns.
            using (Mutex mutex = new Mutex(true, "UpdatorGUI3", out createdNew))
            {
                if (createdNew)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new UpdatorWindow());
                }
                else
                {
                    DialogResult result = MessageBox.Show("UpdatorGUI3 is running. " + Environment.NewLine + "Launching more than one updator at the same time might cause serious problems!" + Environment.NewLine + "Do you wish to continue?", "UpdatorGUI3 Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                    // Answering No returns from Main without opening any window.
                    if (result == DialogResult.Yes)
                    {
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        Application.Run(new UpdatorWindow());
                    }
                }
            }
        }
    }
}

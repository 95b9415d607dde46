/*
 * A form that runs a firmware update through a native library and shows its progress. The
 * constructor starts the library in GUI mode and registers two callbacks. The Update button hands
 * the file path and the checkbox state to SetupAndWriteFirmware on a background thread. The
 * library's callbacks and the thread's end are each posted back to the UI thread with BeginInvoke,
 * since only that thread may touch the controls. While updateThread is set, the form cannot be
 * closed, and the library is destroyed only once the form has closed.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace UpdatorGUI3
{
    public partial class UpdatorWindow : Form
    {
        [DllImport(ClassLibraryFilePath, CharSet = CharSet.Ansi)]
        static extern void InitialLibrary(bool isGUI);

        [DllImport(ClassLibraryFilePath, CharSet = CharSet.Ansi)]
        static extern void SetUpdatorCallbacks(UpdatorMessageEventHandler messageHandler, UpdatorProgressEventHandler progressHandler);

        /// <summary>
        /// argv goes out as an array of ANSI strings with argc as its length, and UpdateFinished
        /// reads a return value of 0 as success.
        /// </summary>
        [DllImport(ClassLibraryFilePath, CharSet = CharSet.Ansi)]
        static extern int SetupAndWriteFirmware(int argc, string[] argv, bool isLadybugHead);

        [DllImport(ClassLibraryFilePath, CharSet = CharSet.Ansi)]
        static extern bool DestroyLibrary();

        private const string ClassLibraryFilePath = "UpdatorClassLibrary3.dll";

        // Held in fields so the library's function pointers stay alive.
        private readonly UpdatorMessageEventHandler messageHandler;
        private readonly UpdatorProgressEventHandler progressHandler;
        /// <summary>
        /// Set from the Update click until UpdateFinished runs on the UI thread, and FormClosing
        /// uses it as the sign that an update is in progress.
        /// </summary>
        private Thread updateThread;

        public UpdatorWindow()
        {
            InitializeComponent();
            messageHandler = OnUpdatorMessage;
            progressHandler = OnUpdatorProgress;
            // The library is initialised before the callbacks are registered with it, and both
            // happen before any update can start.
            InitialLibrary(true);
            SetUpdatorCallbacks(messageHandler, progressHandler);
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "Select the firmware file";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    firmwareTextBox.Text = dialog.FileName;
                }
            }
        }

        private void updateButton_Click(object sender, EventArgs e)
        {
            // The arguments are laid out like a command line, with the program path first and then
            // the firmware path, so argc is 2. An empty text box is passed on as an empty string.
            string[] argv = { Application.ExecutablePath, firmwareTextBox.Text };
            // The checkbox is read here on the UI thread and captured by the lambda, so the worker
            // thread never touches a control.
            bool isLadybugHead = ladybugCheckBox.Checked;
            // Both buttons stay disabled until UpdateFinished, so a second update cannot start
            // while one is running.
            updateButton.Enabled = false;
            browseButton.Enabled = false;
            messageListBox.Items.Clear();
            globalProgressBar.Value = 0;
            currentProgressBar.Value = 0;

            updateThread = new Thread(() =>
            {
                int returnStatus = SetupAndWriteFirmware(argv.Length, argv, isLadybugHead);
                BeginInvoke((MethodInvoker)(() => UpdateFinished(returnStatus)));
            });
            // As a background thread, it does not keep the process alive on its own.
            updateThread.IsBackground = true;
            updateThread.Start();
        }

        private void UpdateFinished(int returnStatus)
        {
            // Any status other than 0 counts as a failure.
            string result = returnStatus == 0 ? "Update was successful." : "Update was unsuccessful.";
            messageListBox.Items.Add(result);
            actionLabel.Text = result;
            // Clearing the field allows the form to close again.
            updateThread = null;
            updateButton.Enabled = true;
            browseButton.Enabled = true;
        }

        // The library calls these on the update thread.
        private void OnUpdatorMessage(string message)
        {
            // BeginInvoke posts the call and returns without waiting, so the library's thread is
            // not held up by the UI.
            BeginInvoke((MethodInvoker)(() => messageListBox.Items.Add(message)));
        }

        private void OnUpdatorProgress(string action, int globalPercent, int currentPercent)
        {
            BeginInvoke((MethodInvoker)(() =>
            {
                actionLabel.Text = action;
                // ProgressBar.Value throws for values outside 0..100 here, so out-of-range reports
                // are clamped: 120 becomes 100 and -5 becomes 0.
                globalProgressBar.Value = Math.Max(0, Math.Min(100, globalPercent));
                currentProgressBar.Value = Math.Max(0, Math.Min(100, currentPercent));
            }));
        }

        private void UpdatorWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stopping in the middle of a firmware write could leave the camera unusable.
            if (updateThread != null)
            {
                // Cancelling keeps the form open, and the user is told why.
                e.Cancel = true;
                MessageBox.Show(this, "Please wait until the update has finished.", "UpdatorGUI3", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void UpdatorWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            // FormClosing cancels the close while an update is running, so this is reached only
            // when none is.
            DestroyLibrary();
        }
    }
}

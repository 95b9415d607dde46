using System;
using System.Windows.Forms;

namespace RetroScanHD.Controls
{
    /// <summary>
    /// A TrackBar control whose mouse input can be blocked by a callback.
    /// </summary>
    public class NormalTrackBar : TrackBar
    {
        #region Disposal

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code

        #endregion Disposal

        #region Fields

        public Func<bool> AllowScroll { get; set; }

        #endregion Fields

        #region PInvoke

        private static int MakeParam(int loWord, int hiWord)
        {
            return (hiWord << 16) | (loWord & 0xffff);
        }

        #endregion PInvoke

        #region NormalTrackBar Constructor

        public NormalTrackBar()
        {
            InitializeComponent();
            AllowScroll = null;
        }

        #endregion Constructor

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            Common.IUnsafeNativeMethods unsafeNativeMethods = new Common.UnsafeNativeMethodsFacade();
            unsafeNativeMethods.SendMessage(Handle, 0x128, (IntPtr)MakeParam(1, 1), (IntPtr)0);
        }

        /// <summary>
        /// Ignores mouse clicks while AllowScroll returns false.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (AllowScroll != null && !AllowScroll())
                return;

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Keeps the native trackbar from handling left clicks while AllowScroll returns false.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_LBUTTONDOWN = 0x201;
            const int WM_LBUTTONDBLCLK = 0x203;
            if ((m.Msg == WM_LBUTTONDOWN || m.Msg == WM_LBUTTONDBLCLK) && AllowScroll != null && !AllowScroll())
                return;

            base.WndProc(ref m);
        }
    }
}

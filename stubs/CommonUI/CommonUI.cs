// Stand-in for the scanner host's CommonUI library (host program not in the repo): the form base,
// message box, tool tip and file list helpers the scanner plug-in's screens call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace CommonUI
{
    /// <summary>Base of the host's tool windows.</summary>
    public class IconnedForm : Form
    {
        public IconnedForm()
        {
            ShowInTaskbar = false;
        }
    }

    public static class SLPMsg
    {
        public static DialogResult ShowYesNo(string text)
        {
            return ShowYesNo(null, text);
        }

        public static DialogResult ShowYesNo(IWin32Window owner, string text)
        {
            return MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }

    public static class UIUtility
    {
        private static readonly ToolTip toolTip = new ToolTip();

        /// <summary>Gives a control a tool tip of a title and a text, through its editor's tool tip controller if it has one.</summary>
        public static void SetSuperTip(Control control, string title, string text)
        {
            var edit = control as ComboBoxEdit;
            var tip = edit != null && edit.ToolTipController != null ? edit.ToolTipController.ToolTip : toolTip;
            tip.SetToolTip(control, title + Environment.NewLine + text);
        }
    }

    /// <summary>File name lists kept per camera: lists[camera][image].</summary>
    public static class FileCollection
    {
        /// <summary>The names at one image index across all cameras; null where a camera has none.</summary>
        public static List<string> sliceByIndex(List<List<string>> lists, int index)
        {
            var slice = new List<string>();
            foreach (var list in lists)
                slice.Add(list != null && index < list.Count ? list[index] : null);
            return slice;
        }

        public static bool IsEmpty(List<string> names)
        {
            return names == null || names.TrueForAll(string.IsNullOrWhiteSpace);
        }
    }

    /// <summary>Shows an image scaled to fit.</summary>
    public class ImageCtrl : PictureBox
    {
        public ImageCtrl()
        {
            SizeMode = PictureBoxSizeMode.Zoom;
            BackColor = Color.Black;
        }

        public Image OriginalImage
        {
            get { return Image; }
            set { Image = value; }
        }
    }
}

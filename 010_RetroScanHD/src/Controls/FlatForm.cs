using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RetroScanHD.Controls
{
    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A flat form. </summary>
    ///-------------------------------------------------------------------------------------------------

    public class FlatForm : Form
    {
        #region [ Constructors ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Initializes a new instance of the FlatForm class. </summary>
        ///-------------------------------------------------------------------------------------------------

        public FlatForm()
        {
            InitializeComponent();

            BackColor = Color.Black;
            Font = new Font("Segoe Print", 18.0f, FontStyle.Bold, GraphicsUnit.Point, 0);
            ForeColor = Color.White;

            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;

            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
        }
        #endregion

        #region [ Overrides ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Clean up any resources being used. </summary>
        ///
        /// <param name="disposing">    true if resources should be disposed, false if not. </param>
        ///-------------------------------------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Returns the paint event args. </summary>
        ///
        /// <param name="pevent">   The pevent. </param>
        ///
        /// <returns>   The paint event arguments. </returns>
        ///-------------------------------------------------------------------------------------------------

        private static PaintEventArgs GetPaintEventArgs(PaintEventArgs pevent)
        {
            if (pevent == null)
                throw new ArgumentNullException("pevent");

            return pevent;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Raises the paint event. </summary>
        ///
        /// <param name="e">    Paint event information. </param>
        ///-------------------------------------------------------------------------------------------------

        protected override void OnPaint(PaintEventArgs e)
        {
            var args = GetPaintEventArgs(e);

            base.OnPaint(args);

            ///
            /// Draw white border around form.
            /// 
            
            if (ClientSize.Width > 0 && ClientSize.Height > 0)
            {
                using (var pen = new Pen(Color.White))
                {
                    pen.Alignment = PenAlignment.Inset;

                    args.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
                }
            }
        }
        #endregion

        #region [ Static Methods ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Show a simple message box. </summary>
        ///
        /// <param name="message">  The message. </param>
        ///-------------------------------------------------------------------------------------------------

        public static void ShowMessage(string message)
        {
            using (var form = new MessageForm())
            {
                form.Message = message;
                form.ShowDialog();
            }
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Show a modal message box. </summary>
        ///
        /// <exception cref="InvalidOperationException">    Thrown when an Invalid Operation error
        ///                                                 condition occurs. </exception>
        ///
        /// <param name="message">  The message. </param>
        /// <param name="parent">   The parent window. </param>
        ///-------------------------------------------------------------------------------------------------

        public static void ShowMessage(string message, IWin32Window parent)
        {
            if (parent == null)
                throw new InvalidOperationException("Invalid parent control passed to message box.");

            using (var form = new MessageForm())
            {
                form.Message = message;
                form.ShowDialog(parent);
            }
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Show flat Yes/No dialog. </summary>
        ///
        /// <exception cref="InvalidOperationException">    Thrown when an Invalid Operation error
        ///                                                 condition occurs. </exception>
        ///
        /// <param name="message">  The message. </param>
        /// <param name="parent">   The parent window. </param>
        ///
        /// <returns>   A System.Windows.Forms.DialogResult. </returns>
        ///-------------------------------------------------------------------------------------------------

        public static DialogResult ShowYesNo(string message, IWin32Window parent)
        {
            if (parent == null)
                throw new InvalidOperationException("Invalid parent control passed to Yes/No box.");

            DialogResult result;

            using (var form = new YesNoForm())
            {
                form.Message = message;

                result = form.ShowDialog(parent);
            }

            return result;
        }
        #endregion

        #region [ Component Designer generated code ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Required designer variable. </summary>
        ///-------------------------------------------------------------------------------------------------
        private IContainer components = null;

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Initializes the component. </summary>
        ///-------------------------------------------------------------------------------------------------

        private void InitializeComponent()
        {
            components = new Container();
        }
        #endregion
    }
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RetroScanHD.Controls
{
    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A blue white radio button. </summary>
    ///-------------------------------------------------------------------------------------------------

    public class BlueWhiteRadioButton : RadioButton
    {
        #region [ Constructors ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Initializes a new instance of the BlueWhiteRadioButton class. </summary>
        ///-------------------------------------------------------------------------------------------------
        
        public BlueWhiteRadioButton()
        {
            InitializeComponent();

            AllowCheck = null;
            AllowVisible = null;

            Appearance = Appearance.Button;
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.CheckedBackColor = Color.Black;
            FlatAppearance.MouseDownBackColor = Color.Black;
            FlatAppearance.MouseOverBackColor = Color.Black;
            SetStyle(ControlStyles.UserPaint, true);
        }
        #endregion

        #region [ Properties ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the function to test whether the button can be checked.
        /// </summary>
        ///
        /// <value> The allow check. </value>
        ///-------------------------------------------------------------------------------------------------

        public Func<bool> AllowCheck { get; set; }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the function to test whether the button can be made visible
        /// </summary>
        /// <value> The allow visible. </value>
        ///-------------------------------------------------------------------------------------------------

        public Func<bool> AllowVisible { get; set; }
        
        /// 
        /// Inherit from radio button BUT don't show focus cues.
        /// 
        
        protected override bool ShowFocusCues
        {
            get { return false; }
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
        /// <summary>   Returns the paint event arguments. </summary>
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
        /// <summary>   Draws the button. </summary>
        ///
        /// <param name="pevent">   The Paint event arguments. </param>
        ///-------------------------------------------------------------------------------------------------

        protected override void OnPaint(PaintEventArgs pevent)
        {
            var args = GetPaintEventArgs(pevent);

            if (AllowVisible != null && !AllowVisible())
            {
                using (var brush = new SolidBrush(BackColor))
                    args.Graphics.FillRectangle(brush, args.ClipRectangle);
                
                return;
            }

            ForeColor = (Checked) ? Color.White : Common.GlobalValues.RetroScanDarkBlue;

            using (var brush = new SolidBrush(Color.Black))
                args.Graphics.FillRectangle(brush, args.ClipRectangle);

            using (var brush = new SolidBrush(ForeColor))
                args.Graphics.DrawString(Text, Font, brush, ClientRectangle);
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Raises the click event. </summary>
        ///
        /// <param name="e">    Event information. </param>
        ///-------------------------------------------------------------------------------------------------

        protected override void OnClick(EventArgs e)
        {
            if ((AllowCheck != null && !AllowCheck()) || (AllowVisible != null && !AllowVisible()))
                return;

            base.OnClick(e);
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
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}

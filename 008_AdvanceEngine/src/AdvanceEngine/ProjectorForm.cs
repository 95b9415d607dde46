/*
 * Implements the window side of a projector: a borderless, topmost black form placed over the
 * screen whose DeviceName is the projector ID, plus named test patterns and nested state saving.
 * setPattern looks the ID up in patternTable, whose functions draw generated images through the
 * subclass's setImage, and then raises PatternChanged. saveState and restoreState share one
 * ProjectorFormState and a counter, so only the outermost save captures and only the last matching
 * restore applies it. Display name, manufacturer and frequency come from DisplayResolution for the
 * same ID.
 */
using Common;
using AdvanceEngine.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using R = Common.Resources.Messages;

namespace AdvanceEngine {
    /// <summary>
    /// Snapshot of pattern and gamma; patternOnly makes restore leave gamma as it is.
    /// </summary>
    internal class ProjectorFormState: ProjectorState {
        internal string patternID;
        internal double gamma;
        internal bool patternOnly;
    }

    internal abstract class ProjectorForm: Projector {
        internal Form form;
        protected Image image;
        /// <summary>
        /// Number of saveState calls not yet matched by restoreState.
        /// </summary>
        int stateCounter;

        string patternID = String.Empty;
        ProjectorFormState state = new ProjectorFormState();

        internal override bool visible {
            get {
                return this.form.Visible;
            }
            set {
                this.form.Visible = value;
            }
        }

        /// <summary>
        /// Finds the screen whose DeviceName equals projectorID, or null if that monitor is not
        /// attached.
        /// </summary>
        internal System.Windows.Forms.Screen screen() {
            Screen[] screens = Screen.AllScreens;
            foreach (Screen screen in screens) {
                if (screen.DeviceName == this.projectorID)
                    return screen;
            }
            return null;
        }

        [Localizable(false)]
        internal override string resolution {
            get {
                // Refreshes the size from the screen first, so a 1920 by 1080 monitor yields
                // 1920x1080.
                this.updateForm();
                return string.Format("{0}x{1}", this.size.Width, this.size.Height);
            }
        }

        internal override int frequency {
            get {
                // Returns -1 when the current display settings cannot be read.
                return DisplayResolution.devFrequency(this.projectorID);
            }
        }

        internal override string deviceName
        {
            get
            {
                return DisplayResolution.GetDisplayName(this.projectorID);
            }
        }

        internal override string manufacturerID
        {
            get
            {
                // First three characters of the second segment of the monitor's plug and play ID,
                // or empty if it cannot be read.
                return DisplayResolution.GetDisplayManufacturerID(this.projectorID);
            }
        }


        internal ProjectorForm(string dName): base(dName) {
            // The form must exist before updateForm, because the size setter in ProjectorSlimDX
            // writes to it.
            this.form = new Form();
            this.form.BackColor = Color.Black;
            this.form.ControlBox = false;
            this.form.FormBorderStyle = FormBorderStyle.None;
            this.form.Name = R.UI_Projector;
            this.form.ShowIcon = false;
            this.form.ShowInTaskbar = false;
            this.form.StartPosition = FormStartPosition.Manual;
            this.form.Text = R.UI_Projector;
            this.form.TopMost = true;
            this.form.Click += new EventHandler(this.Projector_Click);
            this.form.Paint += new PaintEventHandler(this.Form_Paint);

            updateForm();

            // Initialize pattern table.
            this.patternTable = new Dictionary<string, System.Func<bool>>() {
                { R.UI_None, ShowNoPattern },
                { R.UI_Focus, ShowFocusPattern },
                { R.UI_Phase, ShowPhasePattern },
                { R.UI_White, ShowWhitePattern },
                { R.UI_Black, ShowBlackPattern }
            };
            this.patternID = R.UI_None;
        }

        private void updateForm() {
            Screen screen = this.screen();
            if (screen == null) {
                return;
            }

            // Position comes from the working area but size from the full bounds; with no matching
            // screen both stay unchanged.
            this.form.Location = screen.WorkingArea.Location;
            this.size = screen.Bounds.Size;
        }


        internal override void show() {
            // When EngineHandler reports InvokeRequired, the call is handed to
            // EngineHandler.Invoke and this pass returns.
            if (EngineHandler.InvokeRequired) {
                EngineHandler.Invoke(show);
                return;
            }

            // Re-reads the screen geometry before showing, in case the monitor layout changed.
            updateForm();
            form.Show();
        }

        internal override void hide() {
            if (EngineHandler.InvokeRequired) {
                EngineHandler.Invoke(hide);
                return;
            }
            this.form.Hide();
        }


        internal override ProjectorState saveState(bool patternOnly) {
            // Only the outermost save captures: with two nested saves the counter reaches 2 and
            // the second call returns the same object unchanged.
            this.stateCounter++;
            if(this.stateCounter != 1) {
                // Pattern already saved
                return this.state;
            }

            if (this.state == null) {
                this.state = new ProjectorFormState();
            }

            this.state.patternID = this.patternID;
            this.state.gamma = this.gamma;
            this.state.patternOnly = patternOnly;
            return this.state;
        }

        internal override void restoreState(ProjectorState s) {
            // With two nested saves, the first restore drops the counter to 1 and returns; the
            // second reaches 0 and applies the state.
            this.stateCounter--;
            if(this.stateCounter != 0) {
                // There are other saved project states;
                // Do not restore until all are no longer saved.
                return;
            }

            ProjectorFormState state = s as ProjectorFormState;
            // A null or non-ProjectorFormState argument clears the image and hides the form.
            if(state == null) {
                // Null state = no image, desktop projector
                this.setImage(null);
                this.hide();
                return;
            }

            // Gamma is restored before the pattern, and only when the save was not pattern-only.
            if(state.patternOnly == false) {
                this.gamma = state.gamma;
            }
            this.setPattern(state.patternID);
        }

        internal override void restoreState() {
            this.restoreState(this.state);
        }

        private void Form_Paint(object sender, PaintEventArgs e) {
            // Repaints by pushing the current image through setImage again; with no image nothing
            // is drawn.
            if(this.image == null) {
                return;
            }
            this.setImage(this.image);
        }


        private void Projector_Click(object sender, System.EventArgs e) {
            // Clicking the window hides it and reports no pattern to listeners without changing
            // the stored patternID.
            this.hide();
            this.CallPatternChanged(R.UI_None);
        }


        /// <summary>
        /// Maps pattern names, which are localized resource strings, to functions that draw them.
        /// </summary>
        Dictionary<string, Func<bool>> patternTable;

        internal override List<string> getPatternIDs() {
            return new List<string>(this.patternTable.Keys);
        }

        internal override void setPattern(string _patternID) {
            try {
                // The caller's text is stored as given, keeping its casing, while matching against
                // the table ignores case.
                this.patternID = _patternID;
                Func<bool> function = null;
                foreach (KeyValuePair<string, Func<bool>> pDef in this.patternTable) {
                    if (pDef.Key.Equals(_patternID, StringComparison.OrdinalIgnoreCase)) {
                        function = pDef.Value;
                        break;
                    }
                }

                // Unknown IDs fall back to no pattern and record R.UI_None.
                if (function == null) {
                    this.patternID = R.UI_None;
                    function = ShowNoPattern;
                }

                function();
            }
            finally {
                // Raised in finally, so listeners hear the resulting ID even if the drawing
                // function throws.
                this.CallPatternChanged(this.patternID);
            }
        }

        internal override string getPattern() {
            return this.patternID;
        }

        private bool ShowNoPattern() {
            this.setImage(null);
            return true;
        }

        private bool ShowFocusPattern() {
            // Patterns are generated at the current window size so they fill the screen.
            this.setImage(ScanImages.generateFocusPattern(this.size, Settings.Default._Scanning_BinaryImagesHigh));
            return true;
        }

        private bool ShowPhasePattern() {
            this.setImage(ScanImages.generatePhasePattern(this.size, Settings.Default._Scanning_PhaseImagesHigh));
            return true;
        }

        private bool ShowWhitePattern() {
            this.setImage(ScanImages.generateWhiteImage(this.size, Settings.Default._Scanning_BinaryImagesHigh));
            return true;
        }

        private bool ShowBlackPattern() {
            this.setImage(ScanImages.generateBlackImage(this.size));
            return true;
        }
    }
}

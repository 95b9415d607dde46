// Stand-in for the scanner host's PluggableScannerBaseUI library (host program not in the repo):
// what a plug-in's UI derives from and hands the host (its screens, icons and settings), and the
// scanner screens' bases, which find their scanner by ID among the host's scanners.
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using PluggableScannerBase;

namespace PluggableScannerBaseUI
{
    public abstract class PluginUI
    {
        public abstract ScannerCtrl createCalibrationCtrl(string scannerID);
        public abstract LiveCtrl createLiveCtrl(string scannerID);
        public abstract PluginCtrl createDebugCtrl(string pluginID, string scanDir);
        public abstract ApplicationSettingsBase settings { get; }
        public abstract Image PluginIcon32x32 { get; }
        public abstract Image PluginAddIcon32x32 { get; }
        public abstract Image PluginWarningIcon32x32 { get; }
        public abstract Image PluginErrorIcon32x32 { get; }
    }

    public class PluginCtrl : XtraUserControl
    {
        public readonly string pluginID;

        public PluginCtrl(string pluginID)
        {
            this.pluginID = pluginID;
        }
    }

    public class ScannerCtrl : XtraUserControl
    {
        public readonly string scannerID;

        public ScannerCtrl() { }

        public ScannerCtrl(string scannerID)
        {
            this.scannerID = scannerID;
        }

        /// <summary>The host's scanner of this ID; null if there is none.</summary>
        public Scanner scanner
        {
            get { return Find(scannerID); }
        }

        internal static Scanner Find(string scannerID)
        {
            foreach (var s in ScannerManager.scannerList)
                if (s.scannerID == scannerID) return s;
            return null;
        }
    }

    /// <summary>The live view of a scanner: a tool bar over the plug-in's panels.</summary>
    public class LiveCtrl : ScannerCtrl
    {
        protected readonly Bar toolBar = new Bar { Dock = DockStyle.Top };
        protected readonly BarButtonItem buttonScannerSettings = new BarButtonItem { Caption = "Scanner Settings" };

        public LiveCtrl() : this(null) { }

        public LiveCtrl(string scannerID) : base(scannerID)
        {
            buttonScannerSettings.Visibility = BarItemVisibility.Never;
            toolBar.AddItem(buttonScannerSettings);
            Controls.Add(toolBar);
        }
    }

    /// <summary>The host's calibration panel: names the scanner and its calibration state, and announces the scanner's calibration when shown.</summary>
    public class FullCalibrationCtrl : ScannerCtrl
    {
        private readonly Label label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public FullCalibrationCtrl(string scannerID) : base(scannerID)
        {
            Controls.Add(label);
            Common.EngineHandler.CalibrationUpdate += OnCalibrationUpdate;
            Disposed += (o, e) => Common.EngineHandler.CalibrationUpdate -= OnCalibrationUpdate;
            Load += (o, e) => Common.EngineHandler.CallCalibrationUpdate(Common.EngineHandler.CalibrationEventState.ScannerLoad, scannerID);
        }

        private void OnCalibrationUpdate(Common.EngineHandler.CalibrationEventState state, string id)
        {
            var s = scanner;
            if (id == scannerID && s != null)
                label.Text = s.scannerID + (s.IsCalibrated() ? ": calibrated" : ": not calibrated");
        }
    }
}

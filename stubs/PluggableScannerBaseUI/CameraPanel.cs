// Stand-in for the scanner host's PluggableScannerBaseUI.CameraPanel (host program not in the repo):
// one camera's panel, a tool bar over the camera's image, showing the camera's video frames while
// its video runs.
using System.Drawing;
using System.Windows.Forms;
using CommonUI;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using PluggableScannerBase;

namespace PluggableScannerBaseUI
{
    public class CameraPanel : XtraUserControl
    {
        protected readonly Scanner scanner;
        public readonly int cameraID;
        protected readonly Bar menuBar = new Bar { Dock = DockStyle.Top };
        protected readonly ImageCtrl imageCtrlCamera = new ImageCtrl { Dock = DockStyle.Fill };
        private readonly Timer videoTimer = new Timer { Interval = 100 };

        public CameraPanel(Scanner scanner, int camID)
        {
            this.scanner = scanner;
            cameraID = camID;
            Controls.Add(imageCtrlCamera);
            Controls.Add(menuBar);
            videoTimer.Tick += (o, e) => ShowVideoFrame();
            HandleCreated += (o, e) => videoTimer.Start();
            Disposed += (o, e) => videoTimer.Dispose();
        }

        private void ShowVideoFrame()
        {
            if (scanner == null || cameraID < 0 || !scanner.IsVideoRunning(cameraID)) return;
            Bitmap frame = null;
            if (scanner.CaptureVideoImage(cameraID, ref frame) && frame != null)
                imageCtrlCamera.OriginalImage = frame;
        }
    }

    /// <summary>The host's exposure commands, offered on the plug-in's exposure boxes.</summary>
    public static class UI
    {
        public static ContextMenu CreateExposureContextMenu(string scannerID)
        {
            var menu = new ContextMenu();
            menu.MenuItems.Add("Auto exposure", (o, e) =>
            {
                var s = ScannerCtrl.Find(scannerID);
                bool hdrRecommended;
                if (s != null && s.AutoSetExposure(out hdrRecommended))
                    Common.EngineHandler.CallScannerSettingChanged(scannerID);
            });
            menu.MenuItems.Add("Set marker exposure", (o, e) => { var s = ScannerCtrl.Find(scannerID); if (s != null) s.SetMarkerExposure(); });
            menu.MenuItems.Add("Clear marker exposure", (o, e) => { var s = ScannerCtrl.Find(scannerID); if (s != null) s.ClearMarkerExposure(); });
            return menu;
        }
    }
}

namespace PluggableScannerBaseUI.Properties
{
    /// <summary>The host's tool bar icons: blank (grey) placeholder images.</summary>
    public static class Resources
    {
        public static Bitmap _16x16_live_view { get { return Blank(); } }
        public static Bitmap _16x16_screenshot { get { return Blank(); } }
        public static Bitmap _16x16_camera_settings { get { return Blank(); } }

        private static Bitmap Blank()
        {
            var bmp = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Gray);
            return bmp;
        }
    }
}

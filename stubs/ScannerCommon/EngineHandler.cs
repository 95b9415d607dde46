// Stand-in for the scanner host's Common library (EngineHandler): the host's engine events, and calls
// onto its UI thread. A host sets uiControl to have calls run on the thread that made it.
using System;
using System.Windows.Forms;

namespace Common
{
    public static class EngineHandler
    {
        public enum CalibrationEventState { Image, ImportedFromCamera, ScannerLoad, CALIB_DELETED_FILES, SelectedFrameChanged, CalibrationDeleted }

        public delegate void ScannerEventHandler(string scannerID);
        public delegate void CalibrationEventHandler(CalibrationEventState state, string scannerID);

        public static Control uiControl;

        public static event ScannerEventHandler ScannerConnectionChanged;
        public static event ScannerEventHandler ScannerPreSettingChange;
        public static event ScannerEventHandler ScannerSettingChanged;
        public static event ScannerEventHandler CaptureCompleted;
        public static event ScannerEventHandler VideoChanged;
        public static event CalibrationEventHandler CalibrationUpdate;

        public static void CallScannerConnectionChanged(string scannerID) { ScannerConnectionChanged?.Invoke(scannerID); }
        public static void CallScannerPreSettingChange(string scannerID) { ScannerPreSettingChange?.Invoke(scannerID); }
        public static void CallScannerSettingChanged(string scannerID) { ScannerSettingChanged?.Invoke(scannerID); }
        public static void CallCaptureCompleted(string scannerID) { CaptureCompleted?.Invoke(scannerID); }
        public static void CallCalibrationUpdate(CalibrationEventState state, string scannerID) { CalibrationUpdate?.Invoke(state, scannerID); }

        public static bool InvokeRequired
        {
            get { return uiControl != null && uiControl.IsHandleCreated && uiControl.InvokeRequired; }
        }

        public static void Invoke(Action action)
        {
            if (InvokeRequired) uiControl.Invoke(action);
            else action();
        }

        public static T Invoke<T>(Func<T> func)
        {
            return InvokeRequired ? (T)uiControl.Invoke(func) : func();
        }

        public static void CallVideoChanged(string scannerID) { VideoChanged?.Invoke(scannerID); }

        /// <summary>Runs the action on the UI thread later (at once, with no UI).</summary>
        public static void BeginInvoke(Action action)
        {
            if (uiControl != null && uiControl.IsHandleCreated) uiControl.BeginInvoke(action);
            else action();
        }

        public static void InvokeIfRequired(Action action)
        {
            Invoke(action);
        }
    }
}

// Stand-in for the scanner host's Common library (EngineHandler): the host's engine events, and calls
// onto its UI thread. A host sets uiControl to have calls run on the thread that made it.
using System;
using System.Windows.Forms;

namespace Common
{
    public static class EngineHandler
    {
        public enum CalibrationEventState { Image, ImportedFromCamera, ScannerLoad, SelectedFrameChanged, CalibrationDeleted, CALIB_DELETED_FILES }

        public delegate void ScannerEventHandler(string scannerID);

        public static Control uiControl;

        public static event ScannerEventHandler ScannerConnectionChanged;
        public static event Action<string> ScannerPreSettingChange;
        public static event ScannerEventHandler ScannerSettingChanged;
        /// <summary>A scanner's camera video was started or stopped.</summary>
        public static event ScannerEventHandler VideoChanged;
        public static event Action<string> CaptureCompleted;
        public static event Action<CalibrationEventState, string> CalibrationUpdate;

        public static void CallScannerConnectionChanged(string scannerID) { ScannerConnectionChanged?.Invoke(scannerID); }
        public static void CallScannerPreSettingChange(string scannerID) { ScannerPreSettingChange?.Invoke(scannerID); }
        public static void CallScannerSettingChanged(string scannerID) { ScannerSettingChanged?.Invoke(scannerID); }
        public static void CallVideoChanged(string scannerID) { VideoChanged?.Invoke(scannerID); }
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

        /// <summary>Runs the action later on the UI thread.</summary>
        public static void BeginInvoke(Action action)
        {
            if (uiControl != null && uiControl.IsHandleCreated) uiControl.BeginInvoke(action);
            else action();
        }

        public static T Invoke<T>(Func<T> func)
        {
            return InvokeRequired ? (T)uiControl.Invoke(func) : func();
        }

        public static void InvokeIfRequired(Action action)
        {
            Invoke(action);
        }
    }
}

/*
 * Entry point of the Advance plugin for the host UI: it creates the calibration and live controls
 * for a given scanner id and exposes the plugin's settings object and its 32×32 icons for the
 * normal, add, warning and disconnected states.
 */
using System.Drawing;
using System.Configuration;
using Common;
using CommonUI;
using PluggableScannerBaseUI;
using PluggableScannerBase;
using AdvanceEngine;
using DevExpress.XtraNavBar;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using AdvanceUI.Properties;
using System.Windows.Forms;

namespace AdvanceUI
{
    public class AdvancePluginUI : PluginUI
    {
        #region IPluginUI Members

        public override ScannerCtrl createCalibrationCtrl(string scannerID)
        {
            return new AdvanceCalibrationCtrl(scannerID);
        }

        public override LiveCtrl createLiveCtrl(string scannerID)
        {
            return new AdvanceLiveCtrl(scannerID);
        }

        public override ApplicationSettingsBase settings
        {
            get { return AdvanceUI.Properties.Settings.Default; }
        }

        public override Image PluginIcon32x32
        {
            get { return AdvanceUI.Properties.Resources._32x32_hdi_advance; }
        }

        public override Image PluginAddIcon32x32
        {
            get { return AdvanceUI.Properties.Resources._32x32_hdi_advance_add; }
        }

        public override Image PluginWarningIcon32x32
        {
            get { return AdvanceUI.Properties.Resources._32x32_hdi_advance_warning; }
        }

        public override Image PluginErrorIcon32x32
        {
            get { return AdvanceUI.Properties.Resources._32x32_hdi_advance_disconnect; }
        }

        /// <summary>
        /// scanDir is not used; the debug control is a plain PluginCtrl for the plugin id, with no
        /// Advance-specific content.
        /// </summary>
        public override PluginCtrl createDebugCtrl(string pluginID, string scanDir) {
            return new PluginCtrl(pluginID);
        }

        #endregion
    }
}

/*
 * Holds the state of CanonProperties. This includes the static code-to-label tables that all
 * instances share, the allowed-value descriptions and raw codes read from one camera, and
 * properties that turn those codes back into labels. A label property returns the localized
 * unknown text unless FillCameraProperties has loaded a description with at least one element and
 * the stored code is a known, non-sentinel entry.
 */
#region using

using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Remoting.Channels;
using System.Security.Permissions;
using Common;
using EDSDKLib;
using FlyCapture2Managed;
using IWIA;


using EDSDK = EDSDKLib.EDSDK;
#endregion

namespace AdvanceEngine
{
    partial class CanonProperties
    {

        #region Private Fields

        /// <summary>
        /// Static tables filled by FillDictionaryValues. Every instance reads the same maps, and
        /// each construction refills them.
        /// </summary>
        static Dictionary<uint, string> m_AVLookup = new Dictionary<uint, string>();
        static Dictionary<uint, string> m_TVLookup = new Dictionary<uint, string>();
        /// <summary>
        /// Uses the same keys as m_TVLookup, but holds each speed's duration in milliseconds as a
        /// string.
        /// </summary>
        static Dictionary<uint, string> m_TVLookupTime = new Dictionary<uint, string>();
        static Dictionary<uint,string> m_ISOLookup = new Dictionary<uint,string>();
        static Dictionary<uint, string> m_ImageQualityLookup = new Dictionary<uint, string>();
        static Dictionary<uint, string> m_WhiteBalanceLookup = new Dictionary<uint, string>();

        /// <summary>
        /// Filled by EdsGetPropertyDesc in FillCameraProperties. The label properties require
        /// NumElements above zero before they return anything but the unknown text.
        /// </summary>
        EDSDK.EdsPropertyDesc m_TvDesc = new EDSDK.EdsPropertyDesc();
        EDSDK.EdsPropertyDesc m_AvDesc = new EDSDK.EdsPropertyDesc();
        EDSDK.EdsPropertyDesc m_ISODesc = new EDSDK.EdsPropertyDesc();
        EDSDK.EdsPropertyDesc m_ImageQualityDesc = new EDSDK.EdsPropertyDesc();
        EDSDK.EdsPropertyDesc m_WhiteBalanceDesc = new EDSDK.EdsPropertyDesc();

        /// <summary>
        /// AE mode starts at the 0xffffffff sentinel. The other raw codes start at 0 until they are
        /// read from the camera or set.
        /// </summary>
        uint m_AEMode = 0xffffffff;
        uint m_Aperture;
        uint m_ShutterSpeed;
        uint m_ISO;
        uint m_ImageQuality;
        uint m_WhiteBalance;

        #endregion

        #region Public Properties

        internal string aperture
        {
            get
            {
                // All three checks must pass: a loaded Av description, a code known to the table,
                // and a value that is not the sentinel. Otherwise the unknown text is returned.
                return (m_AvDesc.NumElements > 0
                    && m_AVLookup.ContainsKey((uint)m_Aperture)
                    && m_Aperture < 0xffffffff)
                    ? m_AVLookup[(uint)m_Aperture]
                    : Common.Resources.Errors.Global_Unknown;
            }
        }
        internal string shutterSpeed
        {
            get
            {
                return (m_TvDesc.NumElements > 0
                    && m_TVLookup.ContainsKey((uint)m_ShutterSpeed)
                    && m_ShutterSpeed < 0xffffffff)
                    ? m_TVLookup[(uint)m_ShutterSpeed]
                    : Common.Resources.Errors.Global_Unknown;
            }
        }

        internal float shutterSpeedTime
        {
            get
            {
                 // Parses the stored duration in milliseconds with the invariant culture. Without
                 // a loaded Tv description, or when the code has no duration entry, it returns
                 // float.MaxValue.
                 return (m_TvDesc.NumElements > 0
                    && m_TVLookupTime.ContainsKey((uint)m_ShutterSpeed)
                    && m_ShutterSpeed < float.MaxValue)
                    ? float.Parse(m_TVLookupTime[(uint)m_ShutterSpeed], CultureInfo.InvariantCulture)
                    : float.MaxValue;
            }
        }
        internal string ISO
        {
            get
            {
                return (m_ISODesc.NumElements > 0
                    && m_ISOLookup.ContainsKey((uint)m_ISO)
                    && m_ISO < 0xffffffff)
                    ? m_ISOLookup[(uint)m_ISO]
                    : Common.Resources.Errors.Global_Unknown;
            }
        }

        internal string imageQuality
        {
            get
            {
                return (m_ImageQualityDesc.NumElements > 0
                    && m_ImageQualityLookup.ContainsKey((uint)m_ImageQuality)
                    && m_ImageQuality < 0xffffffff)
                    ? m_ImageQualityLookup[(uint)m_ImageQuality]
                    : Common.Resources.Errors.Global_Unknown;
            }
        }

        internal string whiteBalance
        {
            get
            {
                return (m_WhiteBalanceDesc.NumElements > 0
                    && m_WhiteBalanceLookup.ContainsKey((uint)m_WhiteBalance)
                    && m_WhiteBalance < 0xffffffff)
                    ? m_WhiteBalanceLookup[(uint)m_WhiteBalance]
                    : Common.Resources.Errors.Global_Unknown;
            }
        }

        /// <summary>
        /// Returns the raw AE mode code exactly as read; no label table exists for it.
        /// </summary>
        internal uint aeMode
        {
            get { return m_AEMode; }
        }

        #endregion
    }
}

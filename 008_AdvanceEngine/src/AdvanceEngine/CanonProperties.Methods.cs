/*
 * Converts camera settings between readable labels and the numeric codes of the EDSDK property
 * API, and writes chosen values to a camera. FillDictionaryValues fills the static code-to-label
 * tables that all instances share. FillCameraProperties then reads the current values and the
 * allowed-value descriptions from an open camera. From these it rebuilds per-instance
 * label-to-code maps that hold only the values that camera accepts. Each Set method looks a label
 * up in those maps and passes the code to setProperty, which writes it to the camera and stores it
 * in the matching field. Until FillCameraProperties succeeds the usable maps are empty, so the Set
 * methods change nothing; the index overload of SetShutterSpeed throws instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common;
using EDSDKLib;
using EDSDK = EDSDKLib.EDSDK;

namespace AdvanceEngine
{
    partial class CanonProperties
    {


        #region Private Fields

        /// <summary>
        /// Label-to-code maps for the values the connected camera reports as allowed.
        /// FillCameraProperties clears and refills them, and the Set methods accept only labels
        /// found here. When several codes share one label, the code seen last in the camera's
        /// description is kept.
        /// </summary>
        internal Dictionary<string, uint> m_UsableAVLookup = new Dictionary<string, uint>();
        internal Dictionary<string, uint> m_UsableTVLookup = new Dictionary<string, uint>();
        internal Dictionary<string, uint> m_UsableISOLookup = new Dictionary<string, uint>();
        internal Dictionary<string, uint> m_UsableImageQualityLookup = new Dictionary<string, uint>();
        internal Dictionary<string, uint> m_UsableWhiteBalanceLookup = new Dictionary<string, uint>();
        /// <summary>
        /// Labels of m_UsableTVLookup, copied after each refill so a shutter speed can be chosen by
        /// position. Nothing else updates this list, so an index is only meaningful against the
        /// latest refill.
        /// </summary>
        internal List<string> m_UsableTVList = new List<string>();

        #endregion

        #region Constructor

        internal CanonProperties()
        {
            try
            {
                // Refills the shared static tables on every construction. Entries are assigned
                // through the indexer, so repeated calls overwrite the same keys rather than
                // throwing on duplicates, and any other exception is swallowed.
                FillDictionaryValues();
            }
            catch
            {
                // do nothing
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shared path for every setter: it looks the label up in the given usable map and, if the
        /// label is there, writes the code to the camera as a 4-byte value and copies it into the
        /// field passed by ref. A zero handle skips the camera and only updates the field, so a
        /// value can be stored without a device. Null, empty or unlisted labels and any thrown
        /// exception leave the field unchanged.
        /// </summary>
        static void setProperty(
            IntPtr cameraHandle,
            string value,
            Dictionary<string, uint> lookup,
            uint propertyID,
            ref uint key)
        {
            try
            {
                if (!string.IsNullOrEmpty(value) && lookup.ContainsKey(value))
                {
                    uint uintValue = lookup[value];
                    // With a camera, the value is kept only once the camera has taken it.
                    if (cameraHandle == IntPtr.Zero || EDSDK.EdsSetPropertyData(cameraHandle, propertyID, 0, 4, uintValue) == 0)
                    {
                        key = uintValue;
                    }
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Aperture labels are the f-number strings from m_AVLookup, for example "f/5.6". Only
        /// those the camera listed in its Av description are accepted.
        /// </summary>
        internal void SetAperture(IntPtr cameraHandle, string value)
        {
            setProperty(
                cameraHandle,
                value,
                m_UsableAVLookup,
                (uint)EDSDK.PropID_Av,
                ref m_Aperture);
        }

        /// <summary>
        /// The element is read from m_UsableTVList here, before setProperty's try block runs. An
        /// index outside the list therefore throws ArgumentOutOfRangeException to the caller
        /// instead of being ignored.
        /// </summary>
        internal void SetShutterSpeed(IntPtr cameraHandle, int index)
        {
            setProperty(
                cameraHandle,
                m_UsableTVList[index],
                m_UsableTVLookup,
                (uint)EDSDK.PropID_Tv,
                ref m_ShutterSpeed);
        }
        /// <summary>
        /// Takes a label directly, such as "1/125"; SetExposureTime ends with this overload after
        /// picking the nearest speed.
        /// </summary>
        internal void SetShutterSpeed(IntPtr cameraHandle, string value)
        {
            setProperty(
                cameraHandle,
                value,
                m_UsableTVLookup,
                (uint)EDSDK.PropID_Tv,
                ref m_ShutterSpeed);
        }

        /// <summary>
        /// Picks the usable shutter speed whose duration in milliseconds is closest to the request
        /// and sets it by label. For 180 ms with "1/5" (200) and "1/6" (166.67) usable, the
        /// differences are 20 and 13.33, so "1/6" is chosen. If no entry qualifies, closestKey
        /// stays 0xFFFFFFFF, whose label is the unknown-value text, and setProperty then changes
        /// nothing unless that text is a usable label.
        /// </summary>
        internal void SetExposureTime(IntPtr cameraHandle, float milliseconds)
        {
            // Starting distances: float.MaxValue is beaten by any parsed speed for an ordinary
            // request, and 0xFFFFFFFF is the code used when nothing qualifies.
            uint closestKey = 0xFFFFFFFF;
            float closestSpeed = float.MaxValue;

            // Scans the static duration table, not the usable map, and filters by label. Twin
            // codes such as 0x4c and 0x4d share the label "1/6", so either one can win here. The
            // final set still resolves to the code the camera listed for that label.
            foreach (var speed in m_TVLookupTime)
            {
                float value;
                
                // Durations are stored as invariant-culture strings. Parsing with a culture whose
                // decimal separator is a comma could reject or misread "166.67".
                if (float.TryParse(speed.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                    && m_UsableTVLookup.ContainsKey(m_TVLookup[speed.Key]))
                {
                    // Strict less-than keeps the entry met first when two distances tie. Bulb is
                    // stored as 2147483648 ms, so it only wins for very long requests.
                    if (Math.Abs(value - milliseconds) < Math.Abs(closestSpeed - milliseconds))
                    {
                        closestSpeed = value;
                        closestKey = speed.Key;
                    }
                }
            }

            // Force the value to match what we want
            SetShutterSpeed(cameraHandle, m_TVLookup[closestKey]);
        }

        /// <summary>
        /// ISO labels come from m_ISOLookup. Codes missing from that table never reach
        /// m_UsableISOLookup, so they cannot be set by label.
        /// </summary>
        internal void SetISO(IntPtr cameraHandle, string value)
        {
            setProperty(
                cameraHandle,
                value,
                m_UsableISOLookup,
                (uint)EDSDK.PropID_ISOSpeed,
                ref m_ISO);
        }

        /// <summary>
        /// Image quality labels repeat across several codes. The label passed here resolves to the
        /// single code the usable map kept for it.
        /// </summary>
        internal void SetImageQuality(IntPtr cameraHandle, string value)
        {
            setProperty(
                cameraHandle,
                value,
                m_UsableImageQualityLookup,
                (uint)EDSDK.PropID_ImageQuality,
                ref m_ImageQuality);
        }

        /// <summary>
        /// White balance labels are the localized resource strings, so the caller must pass the
        /// same text the current culture produces.
        /// </summary>
        internal void SetWhiteBalance(IntPtr cameraHandle, string value)
        {
            setProperty(
                cameraHandle,
                value,
                m_UsableWhiteBalanceLookup,
                (uint)EDSDK.PropID_WhiteBalance,
                ref m_WhiteBalance);
        }

        /// <summary> get parameters currently set on camera</summary>
        internal bool FillCameraProperties(IntPtr cameraHandle)
        {
            // if no camera found, do nothing
            if (cameraHandle == IntPtr.Zero)
            {
                // A zero handle returns false before any field or map is touched, so earlier
                // values stay in place.
                return false;
            }

            // this can possibly be called from a separate thread, but the
            // camera SDK expects invocation on the UI thread, so the call is
            // marshalled there
            if (EngineHandler.InvokeRequired == true)
            {
                // The nested call runs this same method through EngineHandler.Invoke, where
                // InvokeRequired is false, and its boolean result comes back as an object that is
                // unboxed below.
                var result = EngineHandler.Invoke(
                    new Func<bool>(() => 
                    { return FillCameraProperties(cameraHandle); }));
            
                return (bool)result;
            }

            // AE mode is read in its own try block, so a failure there does not skip the reads
            // that follow.
            try
            {
                // get AE Mode
                EDSDK.EdsGetPropertyData(
                    cameraHandle, (uint)EDSDK.PropID_AEMode, 0, out m_AEMode);
            }
            catch
            {
                // if property does not exist or cannot be set, do nothing
            }

            try
            {
                uint ret;

                // get current Av
                ret = EDSDK.EdsGetPropertyData(
                    cameraHandle, (uint)EDSDK.PropID_Av, 0, out m_Aperture);
                // A nonzero SDK result stores the 0xffffffff sentinel; the label properties report
                // it as the unknown text. The four reads below follow the same rule.
                if (ret != 0)
                {
                    m_Aperture = 0xffffffff;
                }

                // get current Tv
                ret = EDSDK.EdsGetPropertyData(
                    cameraHandle, (uint)EDSDK.PropID_Tv, 0, out m_ShutterSpeed);
                if (ret != 0)
                {
                    m_ShutterSpeed = 0xffffffff;
                }

                // get current ISO
                ret = EDSDK.EdsGetPropertyData(
                    cameraHandle, (uint)EDSDK.PropID_ISOSpeed, 0, out m_ISO);
                if (ret != 0)
                {
                    m_ISO = 0xffffffff;
                }

                // get current Image Quality
                ret = EDSDK.EdsGetPropertyData(
                    cameraHandle, (uint)EDSDK.PropID_ImageQuality, 0, out m_ImageQuality);
                if (ret != 0)
                {
                    m_ImageQuality = 0xffffffff;
                }

                // get current White Balance
                ret = EDSDK.EdsGetPropertyData(
                    cameraHandle, (uint)EDSDK.PropID_WhiteBalance, 0, out m_WhiteBalance);
                if (ret != 0)
                {
                    m_WhiteBalance = 0xffffffff;
                }

                // get property descriptions
                ret = EDSDK.EdsGetPropertyDesc(
                    cameraHandle, (uint)EDSDK.PropID_Av, ref m_AvDesc);
                // Together with the Av call above, these fill each property's list of currently
                // allowed codes. NumElements bounds the loops below, and once it is above zero the
                // label properties can return real labels.
                ret = EDSDK.EdsGetPropertyDesc(
                    cameraHandle, (uint)EDSDK.PropID_Tv, ref m_TvDesc);
                ret = EDSDK.EdsGetPropertyDesc(
                    cameraHandle, (uint)EDSDK.PropID_ISOSpeed, ref m_ISODesc);

                ret = EDSDK.EdsGetPropertyDesc(
                    cameraHandle, (uint)EDSDK.PropID_ImageQuality, ref m_ImageQualityDesc);

                ret = EDSDK.EdsGetPropertyDesc(
                    cameraHandle, (uint)EDSDK.PropID_WhiteBalance, ref m_WhiteBalanceDesc);

                // Each map is cleared before it is refilled, so values from an earlier camera or
                // mode do not remain. The Av, Tv and image quality loops index the static table
                // directly. A code missing from that table throws KeyNotFoundException and the
                // method returns false; the map being built is left partly filled, and maps later
                // in this sequence keep their old contents.
                m_UsableAVLookup.Clear();
                for (uint i = 0; i < m_AvDesc.NumElements; i++)
                {
                    uint key = (uint)m_AvDesc.PropDesc[i];

                    // Indexer assignment keeps duplicate labels from throwing. With codes 0x0c and
                    // 0x0d both listed, "f/1.2" maps to whichever came later.
                    m_UsableAVLookup[m_AVLookup[key]] = key;
                }

                m_UsableTVLookup.Clear();
                for (uint i = 0; i < m_TvDesc.NumElements; i++)
                {
                    uint key = (uint)m_TvDesc.PropDesc[i];

                    m_UsableTVLookup[m_TVLookup[key]] = key;                   
                }
                m_UsableTVList.Clear();
                // Copied after the Tv map is complete, so the list holds one entry per distinct
                // label, in that map's key order. SetShutterSpeed(int) indexes into it.
                m_UsableTVList.AddRange(m_UsableTVLookup.Keys);
                
                m_UsableISOLookup.Clear();
                for (uint i = 0; i < m_ISODesc.NumElements; i++)
                {
                    uint key = (uint)m_ISODesc.PropDesc[i];

                    string label;
                    // ISO and white balance use TryGetValue, so a code without a label is skipped
                    // instead of ending the refresh.
                    if (m_ISOLookup.TryGetValue(key, out label))
                    {
                        m_UsableISOLookup[label] = key;
                    }
                }

                m_UsableImageQualityLookup.Clear();
                for (uint i = 0; i < m_ImageQualityDesc.NumElements; i++)
                {
                    uint key = (uint)m_ImageQualityDesc.PropDesc[i];

                    // Many labels appear under two codes, such as "Jpeg Large" for 0x0010ff0f and
                    // 0x001f000f, so the usable map keeps one code per label.
                    m_UsableImageQualityLookup[m_ImageQualityLookup[key]] = key;
                }

                m_UsableWhiteBalanceLookup.Clear();
                for (uint i = 0; i < m_WhiteBalanceDesc.NumElements; i++)
                {
                    uint key = (uint)m_WhiteBalanceDesc.PropDesc[i];

                    string label;
                    if (m_WhiteBalanceLookup.TryGetValue(key, out label))
                    {
                        m_UsableWhiteBalanceLookup[label] = key;
                    }
                }
            }
            catch
            {                
                // Any exception from the reads or the loops ends the refresh with false; values
                // already stored stay as they are.
                return false;
            }

            // Reached whenever nothing threw. Nonzero SDK results alone do not produce false,
            // because they are turned into sentinels above.
            return true;
        }

        #endregion

        

        /// <summary>
        ///  fill Dictinaries with values
        /// </summary>
        static internal bool FillDictionaryValues()
        {
            // ISO speed
            m_ISOLookup[0x00000000] = "Auto";
            // Each entry maps a camera code to the label that keys m_UsableISOLookup and that the
            // ISO property returns.
            m_ISOLookup[0x00000028] = "6";
            m_ISOLookup[0x00000030] = "12";
            m_ISOLookup[0x00000038] = "25";
            m_ISOLookup[0x00000040] = "50";
            m_ISOLookup[0x00000048] = "100";
            m_ISOLookup[0x0000004b] = "125";
            m_ISOLookup[0x0000004d] = "160";
            m_ISOLookup[0x00000050] = "200";
            m_ISOLookup[0x00000053] = "250";
            m_ISOLookup[0x00000055] = "320";
            m_ISOLookup[0x00000058] = "400";
            m_ISOLookup[0x0000005b] = "500";
            m_ISOLookup[0x0000005d] = "640";
            m_ISOLookup[0x00000060] = "800";
            m_ISOLookup[0x00000063] = "1000";
            m_ISOLookup[0x00000065] = "1250";
            m_ISOLookup[0x00000068] = "1600";
            m_ISOLookup[0x00000070] = "3200";
            m_ISOLookup[0x00000078] = "6400";
            m_ISOLookup[0x00000080] = "12800";
            m_ISOLookup[0x00000088] = "25600";
            m_ISOLookup[0x00000090] = "51200";
            m_ISOLookup[0x00000098] = "102400";
            // This entry matches the sentinel stored after a failed read and maps it to the
            // localized unknown text.
            m_ISOLookup[0xffffffff] = Common.Resources.Errors.Global_Unknown;

            // Av
            m_AVLookup[0x00000000] = "00";
            m_AVLookup[0x00000008] = "f/1";
            m_AVLookup[0x0000000b] = "f/1.1";
            m_AVLookup[0x0000000c] = "f/1.2";
            // Codes 0x0c and 0x0d share one label, as do several later pairs. This is why the
            // usable maps keep only one code per label.
            m_AVLookup[0x0000000d] = "f/1.2";
            m_AVLookup[0x00000010] = "f/1.4";
            m_AVLookup[0x00000013] = "f/1.6";
            m_AVLookup[0x00000014] = "f/1.8";
            m_AVLookup[0x00000015] = "f/1.8";
            m_AVLookup[0x00000018] = "f/2";
            m_AVLookup[0x0000001b] = "f/2.2";
            m_AVLookup[0x0000001c] = "f/2.5";
            m_AVLookup[0x0000001d] = "f/2.5";
            m_AVLookup[0x00000020] = "f/2.8";
            m_AVLookup[0x00000023] = "f/3.2";
            m_AVLookup[0x00000024] = "f/3.5";
            m_AVLookup[0x00000025] = "f/3.5";
            m_AVLookup[0x00000028] = "f/4";
            m_AVLookup[0x0000002b] = "f/4.5";
            m_AVLookup[0x0000002c] = "f/4.5";
            m_AVLookup[0x0000002d] = "f/5";
            m_AVLookup[0x00000030] = "f/5.6";
            m_AVLookup[0x00000033] = "f/6.3";
            m_AVLookup[0x00000034] = "f/6.7";
            m_AVLookup[0x00000035] = "f/7.1";
            m_AVLookup[0x00000038] = "f/8";
            m_AVLookup[0x0000003b] = "f/9";
            m_AVLookup[0x0000003c] = "f/9.5";
            m_AVLookup[0x0000003d] = "f/10";
            m_AVLookup[0x00000040] = "f/11";
            m_AVLookup[0x00000043] = "f/13";
            m_AVLookup[0x00000044] = "f/13";
            m_AVLookup[0x00000045] = "f/14";
            m_AVLookup[0x00000048] = "f/16";
            m_AVLookup[0x0000004b] = "f/18";
            m_AVLookup[0x0000004c] = "f/19";
            m_AVLookup[0x0000004d] = "f/20";
            m_AVLookup[0x00000050] = "f/22";
            m_AVLookup[0x00000053] = "f/25";
            m_AVLookup[0x00000054] = "f/27";
            m_AVLookup[0x00000055] = "f/29";
            m_AVLookup[0x00000058] = "f/32";
            m_AVLookup[0x0000005b] = "f/36";
            m_AVLookup[0x0000005c] = "f/38";
            m_AVLookup[0x0000005d] = "f/40";
            m_AVLookup[0x00000060] = "f/45";
            m_AVLookup[0x00000063] = "f/51";
            m_AVLookup[0x00000064] = "f/54";
            m_AVLookup[0x00000065] = "f/57";
            m_AVLookup[0x00000068] = "f/64";
            m_AVLookup[0x0000006b] = "f/72";
            m_AVLookup[0x0000006c] = "f/76";
            m_AVLookup[0x0000006d] = "f/80";
            m_AVLookup[0x00000070] = "f/91";
            m_AVLookup[0xffffffff] = Common.Resources.Errors.Global_Unknown;
            // ShutterSpeed
            m_TVLookup[0x0000000c] = "Bulb";
            // Each Tv code has a parallel duration entry in milliseconds, held as an
            // invariant-culture string that SetExposureTime and shutterSpeedTime parse. For
            // example, "30'" is stored as 30 * 1000 = 30000.
            m_TVLookupTime[0x0000000c] = (2147483648)+"";
            m_TVLookup[0x00000010] = "30'";
            m_TVLookupTime[0x00000010] = (30 * 1000) + "";
            m_TVLookup[0x00000013] = "25'";
            m_TVLookupTime[0x00000013] = (25 * 1000) + "";
            m_TVLookup[0x00000014] = "20'";
            m_TVLookupTime[0x00000014] = (20 * 1000) + "";
            m_TVLookup[0x00000015] = "20'";
            m_TVLookupTime[0x00000015] = (20 * 1000) + "";
            m_TVLookup[0x00000018] = "15'";
            m_TVLookupTime[0x00000018] = (15 * 1000) + "";
            m_TVLookup[0x0000001b] = "13'";
            m_TVLookupTime[0x0000001b] = (13 * 1000) + "";
            m_TVLookup[0x0000001c] = "10'";
            m_TVLookupTime[0x0000001c] = (10 * 1000) + "";
            m_TVLookup[0x0000001d] = "10'";
            m_TVLookupTime[0x0000001d] = (10 * 1000) + "";
            m_TVLookup[0x00000020] = "8'";
            m_TVLookupTime[0x00000020] = (8 * 1000) + "";
            m_TVLookup[0x00000023] = "6'";
            m_TVLookupTime[0x00000023] = (6 * 1000) + "";
            m_TVLookup[0x00000024] = "6'";
            m_TVLookupTime[0x00000024] = (6 * 1000) + "";
            m_TVLookup[0x00000025] = "5'";
            m_TVLookupTime[0x00000025] = (5 * 1000) + "";
            m_TVLookup[0x00000028] = "4'";
            m_TVLookupTime[0x00000028] = (4 * 1000) + "";
            m_TVLookup[0x0000002b] = "3'2";
            // Labels with a digit after the mark, such as "3'2", have their duration written as a
            // literal, here 3200.
            m_TVLookupTime[0x0000002b] = "3200";
            m_TVLookup[0x0000002c] = "3'";
            m_TVLookupTime[0x0000002c] = (3 * 1000) + "";
            m_TVLookup[0x0000002d] = "2'5";
            m_TVLookupTime[0x0000002d] = "2500";
            m_TVLookup[0x00000030] = "2'";
            m_TVLookupTime[0x00000030] = (2 * 1000) + "";
            m_TVLookup[0x00000033] = "1'6";
            m_TVLookupTime[0x00000033] = "1600";
            m_TVLookup[0x00000034] = "1'5";
            m_TVLookupTime[0x00000034] = "1500";
            m_TVLookup[0x00000035] = "1'3";
            m_TVLookupTime[0x00000035] = "1300";
            m_TVLookup[0x00000038] = "1'";
            m_TVLookupTime[0x00000038] = (1 * 1000) + "";
            m_TVLookup[0x0000003b] = "0'8";
            m_TVLookupTime[0x0000003b] = "800";
            m_TVLookup[0x0000003c] = "0'7";
            m_TVLookupTime[0x0000003c] = "700";
            m_TVLookup[0x0000003d] = "0'6";
            m_TVLookupTime[0x0000003d] = "600";
            m_TVLookup[0x00000040] = "0'5";
            m_TVLookupTime[0x00000040] = "500";
            m_TVLookup[0x00000043] = "0'4";
            m_TVLookupTime[0x00000043] = "400";
            m_TVLookup[0x00000044] = "0'3";
            m_TVLookupTime[0x00000044] = "300";
            m_TVLookup[0x00000045] = "0'3";
            m_TVLookupTime[0x00000045] = "300";
            m_TVLookup[0x00000048] = "1/4";
            m_TVLookupTime[0x00000048] = "250";
            m_TVLookup[0x0000004b] = "1/5";
            m_TVLookupTime[0x0000004b] = "200";
            m_TVLookup[0x0000004c] = "1/6";
            // Durations of fractional speeds are rounded to two decimals, so "1/6" is stored as
            // 1000 / 6 ≈ 166.67.
            m_TVLookupTime[0x0000004c] = "166.67";
            m_TVLookup[0x0000004d] = "1/6";
            m_TVLookupTime[0x0000004d] = "166.67";
            m_TVLookup[0x00000050] = "1/8";
            m_TVLookupTime[0x00000050] = "125";
            m_TVLookup[0x00000053] = "1/10";
            m_TVLookupTime[0x00000053] = "100";
            m_TVLookup[0x00000054] = "1/10";
            m_TVLookupTime[0x00000054] = "100";
            m_TVLookup[0x00000055] = "1/13";
            m_TVLookupTime[0x00000055] = "76.92";
            m_TVLookup[0x00000058] = "1/15";
            m_TVLookupTime[0x00000058] = "66.67";
            m_TVLookup[0x0000005b] = "1/20";
            m_TVLookupTime[0x0000005b] = "50";
            m_TVLookup[0x0000005c] = "1/20";
            m_TVLookupTime[0x0000005c] = "50";
            m_TVLookup[0x0000005d] = "1/25";
            m_TVLookupTime[0x0000005d] = "40";
            m_TVLookup[0x00000060] = "1/30";
            m_TVLookupTime[0x00000060] = "33.33";
            m_TVLookup[0x00000063] = "1/40";
            m_TVLookupTime[0x00000063] = "25";
            m_TVLookup[0x00000064] = "1/45";
            m_TVLookupTime[0x00000064] = "22.22";
            m_TVLookup[0x00000065] = "1/50";
            m_TVLookupTime[0x00000065] = "20";
            m_TVLookup[0x00000068] = "1/60";
            m_TVLookupTime[0x00000068] = "16.67";
            m_TVLookup[0x0000006b] = "1/80";
            m_TVLookupTime[0x0000006b] = "12.5";
            m_TVLookup[0x0000006c] = "1/90";
            m_TVLookupTime[0x0000006c] = "11.11";
            m_TVLookup[0x0000006d] = "1/100";
            m_TVLookupTime[0x0000006d] = "10";
            m_TVLookup[0x00000070] = "1/125";
            m_TVLookupTime[0x00000070] = "8";
            m_TVLookup[0x00000073] = "1/160";
            m_TVLookupTime[0x00000073] = "6.25";
            m_TVLookup[0x00000074] = "1/180";
            m_TVLookupTime[0x00000074] = "5.55";
            m_TVLookup[0x00000075] = "1/200";
            m_TVLookupTime[0x00000075] = "5";
            m_TVLookup[0x00000078] = "1/250";
            m_TVLookupTime[0x00000078] = "4";
            m_TVLookup[0x0000007b] = "1/320";
            m_TVLookupTime[0x0000007b] = "3.13";
            m_TVLookup[0x0000007c] = "1/350";
            m_TVLookupTime[0x0000007c] = "2.86";
            m_TVLookup[0x0000007d] = "1/400";
            m_TVLookupTime[0x0000007d] = "2.5";
            m_TVLookup[0x00000080] = "1/500";
            m_TVLookupTime[0x00000080] = "2";
            m_TVLookup[0x00000083] = "1/640";
            m_TVLookupTime[0x00000083] = "1.56";
            m_TVLookup[0x00000084] = "1/750";
            m_TVLookupTime[0x00000084] = "1.33";
            m_TVLookup[0x00000085] = "1/800";
            m_TVLookupTime[0x00000085] = "1.25";
            m_TVLookup[0x00000088] = "1/1000";
            m_TVLookupTime[0x00000088] = "1";
            m_TVLookup[0x0000008b] = "1/1250";
            m_TVLookupTime[0x0000008b] = "0.8";
            m_TVLookup[0x0000008c] = "1/1500";
            m_TVLookupTime[0x0000008c] = "0.67";
            m_TVLookup[0x0000008d] = "1/1600";
            m_TVLookupTime[0x0000008d] = "0.63";
            m_TVLookup[0x00000090] = "1/2000";
            m_TVLookupTime[0x00000090] = "0.5";
            m_TVLookup[0x00000093] = "1/2500";
            m_TVLookupTime[0x00000093] = "0.4";
            m_TVLookup[0x00000094] = "1/3000";
            m_TVLookupTime[0x00000094] = "0.33";
            m_TVLookup[0x00000095] = "1/3200";
            m_TVLookupTime[0x00000095] = "0.32";
            m_TVLookup[0x00000098] = "1/4000";
            m_TVLookupTime[0x00000098] = "0.25";
            m_TVLookup[0x0000009b] = "1/5000";
            m_TVLookupTime[0x0000009b] = "0.2";
            m_TVLookup[0x0000009c] = "1/6000";
            m_TVLookupTime[0x0000009c] = "0.17";
            m_TVLookup[0x0000009d] = "1/6400";
            m_TVLookupTime[0x0000009d] = "0.16";
            m_TVLookup[0x000000a0] = "1/8000";
            m_TVLookupTime[0x000000a0] = "0.13";
            m_TVLookup[0xffffffff] = Common.Resources.Errors.Global_Unknown;
            // The sentinel's duration is 0. After a failed Tv read, shutterSpeedTime therefore
            // parses 0 from this entry whenever a Tv description is loaded.
            m_TVLookupTime[0xffffffff] = "0";

            // White Balance Lut
            m_WhiteBalanceLookup[0] = Common.Resources.Messages.UI_Auto;
            // White balance labels come from localized resources and are not assigned in code
            // order. This table has no sentinel entry, so a failed read shows as unknown, and a
            // code without an entry is skipped when the usable map is built.
            m_WhiteBalanceLookup[2] = Common.Resources.Messages.UI_Cloudy;
            m_WhiteBalanceLookup[1] = Common.Resources.Messages.UI_Daylight;
            m_WhiteBalanceLookup[4] = Common.Resources.Messages.UI_Fluorescent;
            m_WhiteBalanceLookup[3] = Common.Resources.Messages.UI_Tungsten;
            m_WhiteBalanceLookup[5] = Common.Resources.Messages.UI_Flash;
            m_WhiteBalanceLookup[8] = Common.Resources.Messages.UI_Shade;
            m_WhiteBalanceLookup[6] = Common.Resources.Messages.UI_WhitePaper;

            // ImageQuality
            m_ImageQualityLookup[0x0010ff0f] = "Jpeg Large";
            // Image quality has no sentinel entry. An unlisted code in a camera's description ends
            // the refresh, because that loop indexes this table directly.
            m_ImageQualityLookup[0x0510ff0f] = "Jpeg Middle1";
            m_ImageQualityLookup[0x0610ff0f] = "Jpeg Middle2";
            m_ImageQualityLookup[0x0210ff0f] = "Jpeg Small";

            m_ImageQualityLookup[0x0013ff0f] = "Jpeg Large Fine";
            m_ImageQualityLookup[0x0012ff0f] = "Jpeg Large Normal";
            m_ImageQualityLookup[0x0113ff0f] = "Jpeg Middle Fine";
            m_ImageQualityLookup[0x0112ff0f] = "Jpeg Middle Normal";
            m_ImageQualityLookup[0x0213ff0f] = "Jpeg Small Fine";
            m_ImageQualityLookup[0x0212ff0f] = "Jpeg Small Normal";
            m_ImageQualityLookup[0x0e13ff0f] = "Jpeg Small1 Fine";
            m_ImageQualityLookup[0x0e12ff0f] = "Jpeg Small1 Normal";
            m_ImageQualityLookup[0x0f13ff0f] = "Jpeg Small2";
            m_ImageQualityLookup[0x1013ff0f] = "Jpeg Small3";

            m_ImageQualityLookup[0x0064ff0f] = "RAW";
            m_ImageQualityLookup[0x00640013] = "RAW + Jpeg Large Fine";
            m_ImageQualityLookup[0x00640012] = "RAW + Jpeg Large Normal";
            m_ImageQualityLookup[0x00640113] = "RAW + Jpeg Middle Fine";
            m_ImageQualityLookup[0x00640112] = "RAW + Jpeg Middle Normal";
            m_ImageQualityLookup[0x00640213] = "RAW + Jpeg Small Fine";
            m_ImageQualityLookup[0x00640212] = "RAW + Jpeg Small Normal";
            m_ImageQualityLookup[0x00640e13] = "RAW + Jpeg Small1 Fine";
            m_ImageQualityLookup[0x00640e12] = "RAW + Jpeg Small1 Normal";
            m_ImageQualityLookup[0x00640f13] = "RAW + Jpeg Small2";
            m_ImageQualityLookup[0x00641013] = "RAW + Jpeg Small3";
            m_ImageQualityLookup[0x00640010] = "RAW + Jpeg Large";
            m_ImageQualityLookup[0x00640510] = "RAW + Jpeg Middle1";
            m_ImageQualityLookup[0x00640610] = "RAW + Jpeg Middle2";
            m_ImageQualityLookup[0x00640210] = "RAW + Jpeg Small";

            m_ImageQualityLookup[0x0164ff0f] = "MRAW";
            m_ImageQualityLookup[0x01640013] = "MRAW + Jpeg Large Fine";
            m_ImageQualityLookup[0x01640012] = "MRAW + Jpeg Large Normal";
            m_ImageQualityLookup[0x01640113] = "MRAW + Jpeg Middle Fine";
            m_ImageQualityLookup[0x01640112] = "MRAW + Jpeg Middle Normal";
            m_ImageQualityLookup[0x01640213] = "MRAW + Jpeg Small Fine";
            m_ImageQualityLookup[0x01640212] = "MRAW + Jpeg Small Normal";
            m_ImageQualityLookup[0x01640e13] = "MRAW + Jpeg Small1 Fine";
            m_ImageQualityLookup[0x01640e12] = "MRAW + Jpeg Small1 Normal";
            m_ImageQualityLookup[0x01640f13] = "MRAW + Jpeg Small2";
            m_ImageQualityLookup[0x01641013] = "MRAW + Jpeg Small3";
            m_ImageQualityLookup[0x01640010] = "MRAW + Jpeg Large";
            m_ImageQualityLookup[0x01640510] = "MRAW + Jpeg Middle1";
            m_ImageQualityLookup[0x01640610] = "MRAW + Jpeg Middle2";
            m_ImageQualityLookup[0x01640210] = "MRAW + Jpeg Small";

            m_ImageQualityLookup[0x0264ff0f] = "SRAW";
            m_ImageQualityLookup[0x02640013] = "SRAW + Jpeg Large Fine";
            m_ImageQualityLookup[0x02640012] = "SRAW + Jpeg Large Normal";
            m_ImageQualityLookup[0x02640113] = "SRAW + Jpeg Middle Fine";
            m_ImageQualityLookup[0x02640112] = "SRAW + Jpeg Middle Normal";
            m_ImageQualityLookup[0x02640213] = "SRAW + Jpeg Small Fine";
            m_ImageQualityLookup[0x02640212] = "SRAW + Jpeg Small Normal";
            m_ImageQualityLookup[0x02640e13] = "SRAW + Jpeg Small1 Fine";
            m_ImageQualityLookup[0x02640e12] = "SRAW + Jpeg Small1 Normal";
            m_ImageQualityLookup[0x02640f13] = "SRAW + Jpeg Small2";
            m_ImageQualityLookup[0x02641013] = "SRAW + Jpeg Small3";
            m_ImageQualityLookup[0x02640010] = "SRAW + Jpeg Large";
            m_ImageQualityLookup[0x02640510] = "SRAW + Jpeg Middle1";
            m_ImageQualityLookup[0x02640610] = "SRAW + Jpeg Middle2";
            m_ImageQualityLookup[0x02640210] = "SRAW + Jpeg Small";

            // This second group reuses labels from the group above under different codes.
            m_ImageQualityLookup[0x001f000f] = "Jpeg Large";
            m_ImageQualityLookup[0x051f000f] = "Jpeg Middle1";
            m_ImageQualityLookup[0x061f000f] = "Jpeg Middle2";
            m_ImageQualityLookup[0x021f000f] = "Jpeg Small";

            m_ImageQualityLookup[0x00130000] = "Jpeg Large Fine";
            m_ImageQualityLookup[0x00120000] = "Jpeg Large Normal";
            m_ImageQualityLookup[0x01130000] = "Jpeg Middle Fine";
            m_ImageQualityLookup[0x01120000] = "Jpeg Middle Normal";
            m_ImageQualityLookup[0x02130000] = "Jpeg Small Fine";
            m_ImageQualityLookup[0x02120000] = "Jpeg Small Normal";

            m_ImageQualityLookup[0x00240000] = "RAW";
            m_ImageQualityLookup[0x00240013] = "RAW + Jpeg Large Fine";
            m_ImageQualityLookup[0x00240012] = "RAW + Jpeg Large Normal";
            m_ImageQualityLookup[0x00240113] = "RAW + Jpeg Middle Fine";
            m_ImageQualityLookup[0x00240112] = "RAW + Jpeg Middle Normal";
            m_ImageQualityLookup[0x00240213] = "RAW + Jpeg Small Fine";
            m_ImageQualityLookup[0x00240212] = "RAW + Jpeg Small Normal";

            m_ImageQualityLookup[0x002f000f] = "RAW";
            m_ImageQualityLookup[0x002f001f] = "RAW + Jpeg Large";
            m_ImageQualityLookup[0x002f051f] = "RAW + Jpeg Middle1";
            m_ImageQualityLookup[0x002f061f] = "RAW + Jpeg Middle2";
            m_ImageQualityLookup[0x002f021f] = "RAW + Jpeg Small";
            // The method returns true whenever it completes; its only failure path is an
            // exception, which the constructor swallows.
            return true;
        }
    }
}

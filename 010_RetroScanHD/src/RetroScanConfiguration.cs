/*
 * Keeps the application's settings in one XML file, loaded once into memory when the class is
 * first touched and written back after every change. Each public property maps to a child element
 * of the root by name, reading through GenericGet and writing through GenericSet. Typed getters
 * parse the element text and fall back to a fixed default when the element is absent or
 * unparsable, so callers never see a parse failure, while string properties return an empty string
 * instead. Integers and booleans are written with the invariant culture, and floats use en-US with
 * two decimals, matching how their getters parse them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Common;

namespace RetroScanHD
{
    public static class RetroScanConfiguration
    {
        /// <summary>
        /// Resolves to RetroScan.xml under a company and product subfolder of the folder chosen by
        /// GlobalValues.SpecialInstallFolder. It must stay declared above document, because static
        /// field initializers run in textual order and document reads this path while loading.
        /// </summary>
        public static readonly String Location = Path.Combine(Environment.GetFolderPath(GlobalValues.SpecialInstallFolder), Application.CompanyName, Application.ProductName, "RetroScan.xml");

        #region Generic get and set methods.

        /// <summary>
        /// Loaded once during type initialization; if the file is missing or is not well-formed
        /// XML, the load throws and every later use of any member of this class fails with
        /// TypeInitializationException. All getters and setters share this single in-memory tree.
        /// </summary>
        private static readonly XElement document = XElement.Load(Location);

        public static string CaptureDrive
        {
            // Returns an empty string rather than null when the CaptureDrive element is absent, so
            // callers test for emptiness, not null.
            get { return GenericGet("CaptureDrive"); }
            set { GenericSet("CaptureDrive", value); }
        }

        public static string ExportDrive
        {
            get { return GenericGet("ExportDrive"); }
            set { GenericSet("ExportDrive", value); }
        }

        public static string VideoStandard
        {
            get { return GenericGet("VideoStandard"); }
            set { GenericSet("VideoStandard", value); }
        }

        public static string ExportSpeed
        {
            get { return GenericGet("ExportSpeed"); }
            set { GenericSet("ExportSpeed", value); }
        }

        /// <summary>
        /// Integer settings fall back to 0 both when the element is missing and when its text does
        /// not parse, for example "12a" or a number beyond Int32 range; the caller cannot tell
        /// these cases apart.
        /// </summary>
        public static Int32 FrameAdjustment
        {
            get
            {
                var s = GenericGet("FrameAdjustment");
                Int32 result;
                return Int32.TryParse(s, out result) ? result : 0;
            }

            set
            {
                // Invariant formatting writes plain digits with a leading minus for negatives, so
                // -5 becomes "-5", which the getter parses back to the same value.
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("FrameAdjustment", s);
            }
        }

        public static Int32 SprocketCenterAdjustment
        {
            get
            {
                var s = GenericGet("SprocketCenterAdjustment");
                Int32 result;
                return Int32.TryParse(s, out result) ? result : 0;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("SprocketCenterAdjustment", s);
            }
        }

        /// <summary>
        /// The element name is HiDefResolution rather than the property name, so the XML file and
        /// anything reading it directly must use that shorter name.
        /// </summary>
        public static string HighDefinitionResolution
        {
            get { return GenericGet("HiDefResolution"); }
            set { GenericSet("HiDefResolution", value); }
        }

        public static string StillImageFormat
        {
            get { return GenericGet("StillImageFormat"); }
            set { GenericSet("StillImageFormat", value); }
        }

        public static Int32 RedAdjustment
        {
            get
            {
                var s = GenericGet("RedAdjustment");
                Int32 result;
                return Int32.TryParse(s, out result) ? result : 0;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("RedAdjustment", s);
            }
        }

        public static Int32 GreenAdjustment
        {
            get
            {
                var s = GenericGet("GreenAdjustment");
                Int32 result;
                return Int32.TryParse(s, out result) ? result : 0;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("GreenAdjustment", s);
            }
        }

        public static Int32 BlueAdjustment
        {
            get
            {
                var s = GenericGet("BlueAdjustment");
                Int32 result;
                return Int32.TryParse(s, out result) ? result : 0;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("BlueAdjustment", s);
            }
        }

        /// <summary>
        /// Unlike the colour adjustments, a missing or unreadable gamma value yields 100 instead of
        /// 0.
        /// </summary>
        public static Int32 GammaAdjustment
        {
            get
            {
                var s = GenericGet("GammaAdjustment");
                Int32 result;
                return Int32.TryParse(s, out result) ? result : 100;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("GammaAdjustment", s);
            }
        }

        public static Boolean GrainReduction
        {
            get
            {
                var s = GenericGet("GrainReduction");
                Boolean result;
                // Boolean.TryParse ignores case and surrounding whitespace, so "True", "true" and
                // " TRUE " all read as true; anything else, including the empty string from a
                // missing element, yields the default true.
                return Boolean.TryParse(s, out result) ? result : true;
            }

            set
            {
                // Formatting a Boolean produces "True" or "False", which round-trips through the
                // getter's Boolean.TryParse.
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("GrainReduction", s);
            }
        }

        public static Int32 Rotation
        {
            get
            {
                var s = GenericGet("Rotation");
                Int32 result;
                return Int32.TryParse(s, out result) ? result : 0;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("Rotation", s);
            }
        }

        public static Int32 FilmType
        {
            get
            {
                var s = GenericGet("FilmType");
                Int32 result;
                return Int32.TryParse(s, out result) ? result : 0;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("FilmType", s);
            }
        }

        public static Single CameraGamma
        {
            get
            {
                var s = GenericGet("CameraGamma");
                Single result;
                CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
                // Parsing with en-US expects '.' as the decimal point, matching what the setter
                // writes; a comma-decimal value such as "1,70" fails under NumberStyles.Float,
                // which does not allow thousands separators, and yields 1.55.
                return Single.TryParse(s, NumberStyles.Float, culture, out result) ? result : 1.55F;
            }

            set
            {
                CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US"); // Not culture invariant, but a specific culture.
                // The 0.00 format rounds to two decimals, so assigning 2.346 stores "2.35" and
                // later reads back as 2.35 rather than the value assigned; en-US writes '.' even
                // when the user's culture uses a comma.
                var s = String.Format(culture, "{0:0.00}", value);
                GenericSet("CameraGamma", s);
            }
        }

        public static Single ShadowGamma
        {
            get
            {
                var s = GenericGet("ShadowGamma");
                Single result;
                CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
                return Single.TryParse(s, NumberStyles.Float, culture, out result) ? result : 1.20F;
            }

            set
            {
                CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US"); // Not culture invariant, but a specific culture.
                var s = String.Format(culture, "{0:0.00}", value);
                GenericSet("ShadowGamma", s);
            }
        }

        public static Single FinalGamma
        {
            get
            {
                var s = GenericGet("FinalGamma");
                Single result;
                CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
                return Single.TryParse(s, NumberStyles.Float, culture, out result) ? result : 1.00F;
            }

            set
            {
                CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US"); // Not culture invariant, but a specific culture.
                var s = String.Format(culture, "{0:0.00}", value);
                GenericSet("FinalGamma", s);
            }
        }

        public static Int32 ShadowRangeEnd
        {
            get
            {
                var s = GenericGet("ShadowRangeEnd");
                Int32 result;
                // A missing or unparsable value defaults to 0x40 rather than 0.
                return Int32.TryParse(s, out result) ? result : 0x40;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("ShadowRangeEnd", s);
            }
        }

        public static Boolean Enhance
        {
            get
            {
                var s = GenericGet("Enhance");
                Boolean result;
                return Boolean.TryParse(s, out result) ? result : true;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("Enhance", s);
            }
        }

        public static Int32 ShutterSpeedReversal
        {
            get
            {
                var s = GenericGet("ShutterSpeedReversal");
                Int32 result;
                // Both shutter speed settings share the same fallback of 0x9B1 when the element is
                // absent or unreadable.
                return Int32.TryParse(s, out result) ? result : 0x9B1;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("ShutterSpeedReversal", s);
            }
        }

        public static Int32 ShutterSpeedNegative
        {
            get
            {
                var s = GenericGet("ShutterSpeedNegative");
                Int32 result;
                return Int32.TryParse(s, out result) ? result : 0x9B1;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("ShutterSpeedNegative", s);
            }
        }

        public static Boolean CaptureUncompressed
        {
            get
            {
                var s = GenericGet("CaptureUncompressed");
                Boolean result;
                return Boolean.TryParse(s, out result) ? result : true;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("CaptureUncompressed", s);
            }
        }

        /// <summary>
        /// Stored and returned as raw text with no parsing or default, so an absent element reads
        /// as an empty string.
        /// </summary>
        public static string GrainReductionLevel
        {
            get { return GenericGet("GrainReductionLevel"); }
            set { GenericSet("GrainReductionLevel", value); }
        }

        public static Boolean TriggerMode
        {
            get
            {
                var s = GenericGet("TriggerMode");
                Boolean result;
                return Boolean.TryParse(s, out result) ? result : true;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("TriggerMode", s);
            }
        }

        public static Boolean DoFlip
        {
            get
            {
                var s = GenericGet("DoFlip");
                Boolean result;
                return Boolean.TryParse(s, out result) ? result : true;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("DoFlip", s);
            }
        }

        public static Boolean SaveRejectedFrames
        {
            get
            {
                var s = GenericGet("SaveRejectedFrames");
                Boolean result;
                return Boolean.TryParse(s, out result) ? result : true;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("SaveRejectedFrames", s);
            }
        }

        public static Boolean HardwareTrigger
        {
            get
            {
                var s = GenericGet("HardwareTrigger");
                Boolean result;
                return Boolean.TryParse(s, out result) ? result : true;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("HardwareTrigger", s);
            }
        }

        public static Boolean Stabilization
        {
            get
            {
                var s = GenericGet("Stabilization");
                Boolean result;
                return Boolean.TryParse(s, out result) ? result : true;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("Stabilization", s);
            }
        }

        public static Boolean AutoExposure
        {
            get
            {
                var s = GenericGet("AutoExposure");
                Boolean result;
                return Boolean.TryParse(s, out result) ? result : true;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("AutoExposure", s);
            }
        }

        public static Single GainBoost
        {
            // Uses the same en-US, two-decimal round trip as the gamma settings, with 1.00 as the
            // fallback.
            get
            {
                var s = GenericGet("GainBoost");
                Single result;
                CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
                return Single.TryParse(s, NumberStyles.Float, culture, out result) ? result : 1.00F;
            }

            set
            {
                CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US"); // Not culture invariant, but a specific culture.
                var s = String.Format(culture, "{0:0.00}", value);
                GenericSet("GainBoost", s);
            }
        }

        public static Boolean GainBoostOn
        {
            get
            {
                var s = GenericGet("GainBoostOn");
                Boolean result;
                return Boolean.TryParse(s, out result) ? result : true;
            }

            set
            {
                var s = String.Format(CultureInfo.InvariantCulture, "{0}", value);
                GenericSet("GainBoostOn", s);
            }
        }

        /// <summary>
        /// Searches only direct children of the root whose name matches field exactly,
        /// case-sensitive as XML names are; when several match, the first in document order wins,
        /// and when none match it returns an empty string, which each typed getter then maps to its
        /// default.
        /// </summary>
        private static String GenericGet(String field)
        {
            var settings = from e in document.Elements(field) select e;
            XElement setting = settings.FirstOrDefault();
            if (setting == null)
                return String.Empty;

            // Value concatenates all descendant text, so an element holding nested elements would
            // return their combined text.
            return setting.Value;
        }

        /// <summary>
        /// Writes value into every direct child named field, keeping duplicates in step, and
        /// appends a new element only when no such child exists, then saves. Because each call ends
        /// in a save, setting several properties in a row rewrites the whole file once per
        /// assignment.
        /// </summary>
        private static void GenericSet(String field, String value)
        {
            var settings = from e in document.Elements(field) select e;
            foreach (XElement setting in settings)
            {
                // Assigning Value replaces any child elements the setting held, leaving only the
                // new text.
                setting.Value = value;
            }
            // Checked after the loop so an existing element is updated in place rather than
            // duplicated; a first-time setting is appended at the end of the root.
            if (!document.Elements(field).Any())
                document.Add(new XElement(field, value));
            // Overwrites the file at Location; if the folder is not writable or the file is
            // locked, the exception reaches the property setter's caller after the in-memory tree
            // has already changed.
            document.Save(Location);
        }

        #endregion Generic get and set methods.
    }
}

/*
 * Holds a fixed catalog of driver file locations and INF lookup data as static readonly strings
 * and string arrays, all set once when the class is first used. Most paths are built by
 * String.Format from the base value at the top, so they share one folder pattern: signing variant
 * (signed or selfsigned), then a Windows release folder, then an optional driver subfolder, then
 * the INF or SYS file. Each driver family pairs its paths with a triple of INF section, key and
 * expected text. Several families collect their INF paths into three-element arrays ordered XP,
 * Vista, Windows 7. Apart from the class itself, the only type is a small struct that bundles a
 * provider, a name and a path.
 */
using System;

namespace DriverControlLibrary
{
    /// <summary>
    /// Serves purely as a holder of constants. With no access modifier the class is internal, and
    /// every field is internal static readonly, so code in the same assembly reads them as
    /// DriverDefinitions.X. Static field initializers run in the order they are written. That is
    /// why the base values come first and each array comes after the strings it holds: an array
    /// moved above one of its elements would capture null in that slot.
    /// </summary>
    class DriverDefinitions
    {
        /// <summary>
        /// Private and empty, so the class cannot be created from outside; every field is static
        /// and needs no instance.
        /// </summary>
        private DriverDefinitions()
        {
        }

        /// <summary>
        /// Root fragment that String.Format puts in front of every per-release driver path below.
        /// For example, SELFSIGNED_PGR1394B_INF_PATH_XP becomes \driver64\selfsigned\Windows
        /// XP\FirePro\pgr1394.inf. Editing this value moves all of those paths at once. It must
        /// stay declared above them, because a field initialized earlier in text order would see it
        /// as null and String.Format would put an empty string in its place.
        /// </summary>
        internal static readonly string pgrDriverPath = @"\driver64";
        /// <summary>
        /// Substituted only into the two controller paths that use \Driver\{0}\, which gives
        /// \Driver\x64\nusb3xhc.inf and \Driver\x64\nusb3xhc.sys; no other field in the class reads
        /// it.
        /// </summary>
        internal static readonly string platform = "x64";

        /// <summary>
        /// In the current layout each file sits in a per-driver subfolder inside the release
        /// folder, here FirePro. In this group the INF and SYS entries for one release differ only
        /// in file extension, so a change to one name usually needs the matching change to its
        /// partner.
        /// </summary>
        internal static readonly string SELFSIGNED_PGR1394B_INF_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\FirePro\pgr1394.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGR1394B_SYS_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\FirePro\pgr1394.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGR1394B_INF_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\FirePro\pgr1394.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGR1394B_SYS_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\FirePro\pgr1394.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGR1394B_INF_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\FirePro\pgr1394.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGR1394B_SYS_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\FirePro\pgr1394.sys", pgrDriverPath);
        /// <summary>
        /// The _OLD entries name the same files one level up, directly inside the release folder
        /// without the FirePro subfolder. For example, SELFSIGNED_PGR1394B_INF_PATH_XP_OLD resolves
        /// to \driver64\selfsigned\Windows XP\pgr1394.inf. Keeping both sets lets either directory
        /// layout be described.
        /// </summary>
        internal static readonly string SELFSIGNED_PGR1394B_INF_PATH_XP_OLD = String.Format(@"{0}\selfsigned\Windows XP\pgr1394.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGR1394B_SYS_PATH_XP_OLD = String.Format(@"{0}\selfsigned\Windows XP\pgr1394.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGR1394B_INF_PATH_VISTA_OLD = String.Format(@"{0}\selfsigned\Windows Vista\pgr1394.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGR1394B_SYS_PATH_VISTA_OLD = String.Format(@"{0}\selfsigned\Windows Vista\pgr1394.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGR1394B_INF_PATH_WIN7_OLD = String.Format(@"{0}\selfsigned\Windows 7\pgr1394.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGR1394B_SYS_PATH_WIN7_OLD = String.Format(@"{0}\selfsigned\Windows 7\pgr1394.sys", pgrDriverPath);

        /// <summary>
        /// The signed entries mirror the self-signed ones, with signed in place of selfsigned as
        /// the first folder under \driver64. Later in the file their INF paths, and the self-signed
        /// ones, are gathered into arrays whose order is XP, Vista, Windows 7 for both the current
        /// and _OLD layouts.
        /// </summary>
        internal static readonly string SIGNED_PGR1394B_INF_PATH_XP = String.Format(@"{0}\signed\Windows XP\FirePro\pgr1394.inf", pgrDriverPath);
        internal static readonly string SIGNED_PGR1394B_SYS_PATH_XP = String.Format(@"{0}\signed\Windows XP\FirePro\pgr1394.sys", pgrDriverPath);
        internal static readonly string SIGNED_PGR1394B_INF_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\FirePro\pgr1394.inf", pgrDriverPath);
        internal static readonly string SIGNED_PGR1394B_SYS_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\FirePro\pgr1394.sys", pgrDriverPath);
        /// <summary>
        /// The Windows 7 signed file names are in upper case. Windows file lookups ignore case, so
        /// PGR1394.inf and pgr1394.inf open the same file, but an ordinal string comparison between
        /// the two paths would treat them as different.
        /// </summary>
        internal static readonly string SIGNED_PGR1394B_INF_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\FirePro\PGR1394.inf", pgrDriverPath);
        internal static readonly string SIGNED_PGR1394B_SYS_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\FirePro\PGR1394.sys", pgrDriverPath);
        /// <summary>
        /// _OLD signed paths keep the same upper-case Windows 7 names as the current ones, for
        /// example \driver64\signed\Windows 7\PGR1394.inf.
        /// </summary>
        internal static readonly string SIGNED_PGR1394B_INF_PATH_XP_OLD = String.Format(@"{0}\signed\Windows XP\pgr1394.inf", pgrDriverPath);
        internal static readonly string SIGNED_PGR1394B_SYS_PATH_XP_OLD = String.Format(@"{0}\signed\Windows XP\pgr1394.sys", pgrDriverPath);
        internal static readonly string SIGNED_PGR1394B_INF_PATH_VISTA_OLD = String.Format(@"{0}\signed\Windows Vista\pgr1394.inf", pgrDriverPath);
        internal static readonly string SIGNED_PGR1394B_SYS_PATH_VISTA_OLD = String.Format(@"{0}\signed\Windows Vista\pgr1394.sys", pgrDriverPath);
        internal static readonly string SIGNED_PGR1394B_INF_PATH_WIN7_OLD = String.Format(@"{0}\signed\Windows 7\PGR1394.inf", pgrDriverPath);
        internal static readonly string SIGNED_PGR1394B_SYS_PATH_WIN7_OLD = String.Format(@"{0}\signed\Windows 7\PGR1394.sys", pgrDriverPath);

        /// <summary>
        /// INF lookup triple for this driver: the section name, a key inside that section, and the
        /// text paired with that key. In INF syntax the [Strings] section holds name = value pairs,
        /// so the triple reads as PGR1394b_SvcDesc within [Strings] together with the descriptive
        /// text below.
        /// </summary>
        internal static readonly string PGR1394B_INF_SECTION = "Strings";
        internal static readonly string PGR1394B_INF_KEY = "PGR1394b_SvcDesc";
        /// <summary>
        /// Despite its _GUID suffix this field holds plain descriptive text, not a braced
        /// identifier, as do most of the _GUID values in this class.
        /// </summary>
        internal static readonly string PGR1394B_INF_GUID = "NorraTor Bus Host Controllers";

        /// <summary>
        /// Single-element arrays that wrap the scalar triple above and are aligned by index, so
        /// element 0 of each array belongs to the same driver. If an entry is added here, the same
        /// position must be filled in all three arrays. They read the scalar fields, so those
        /// fields must be declared first.
        /// </summary>
        internal static readonly string[] FIREWIRE_CARD_INF_SECTION = { PGR1394B_INF_SECTION };
        internal static readonly string[] FIREWIRE_CARD_INF_KEY = { PGR1394B_INF_KEY };
        internal static readonly string[] FIREWIRE_CARD_INF_GUID = { PGR1394B_INF_GUID };

        /* Signed INF Paths */
        internal static readonly string[] PGR1394B_INF_PATH_SIGNED = { SIGNED_PGR1394B_INF_PATH_XP,
		                               SIGNED_PGR1394B_INF_PATH_VISTA,
		                               SIGNED_PGR1394B_INF_PATH_WIN7 };
      
        /* Self-Signed INF Paths */
        internal static readonly string[] PGR1394B_INF_PATH_SELFSIGNED = { SELFSIGNED_PGR1394B_INF_PATH_XP,
		                               SELFSIGNED_PGR1394B_INF_PATH_VISTA,
		                               SELFSIGNED_PGR1394B_INF_PATH_WIN7 };

        /* Signed INF Paths */
        internal static readonly string[] PGR1394B_INF_PATH_SIGNED_OLD = { SIGNED_PGR1394B_INF_PATH_XP_OLD,
		                               SIGNED_PGR1394B_INF_PATH_VISTA_OLD,
		                               SIGNED_PGR1394B_INF_PATH_WIN7_OLD };

        /* Self-Signed INF Paths */
        internal static readonly string[] PGR1394B_INF_PATH_SELFSIGNED_OLD = { SELFSIGNED_PGR1394B_INF_PATH_XP_OLD,
		                               SELFSIGNED_PGR1394B_INF_PATH_VISTA_OLD,
		                               SELFSIGNED_PGR1394B_INF_PATH_WIN7_OLD };

        /// <summary>
        /// A bare file fragment with only a leading backslash and no \driver64 or signing folder,
        /// so it names nothing until it is joined after some base directory.
        /// </summary>
        internal static readonly string MICROSOFT1394_INF_PATH = @"\1394.inf";

        // PGRCam drivers
        /* Self-Signed INF Paths */
        internal static readonly string SELFSIGNED_PGRCAM_INF_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\PGRCam\pgrcams.inf", pgrDriverPath);
        /// <summary>
        /// The PGRCam entries follow the same signing, release and _OLD pattern, with PGRCam as the
        /// subfolder. In places the INF and SYS names differ by more than the extension: the XP
        /// self-signed INF is pgrcams.inf while its SYS is pgrcam.sys.
        /// </summary>
        internal static readonly string SELFSIGNED_PGRCAM_SYS_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\PGRCam\pgrcam.sys", pgrDriverPath);
        /// <summary>
        /// For Vista and Windows 7 the self-signed INF name is pgrcam.inf, without the trailing s
        /// that the XP entry uses.
        /// </summary>
        internal static readonly string SELFSIGNED_PGRCAM_INF_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\PGRCam\pgrcam.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGRCAM_SYS_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\PGRCam\pgrcam.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGRCAM_INF_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\PGRCam\pgrcam.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGRCAM_SYS_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\PGRCam\pgrcam.sys", pgrDriverPath);
        /// <summary>
        /// The _OLD entries drop the PGRCam subfolder, so this INF path resolves to
        /// \driver64\selfsigned\Windows XP\pgrcams.inf.
        /// </summary>
        internal static readonly string SELFSIGNED_PGRCAM_INF_PATH_XP_OLD = String.Format(@"{0}\selfsigned\Windows XP\pgrcams.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGRCAM_SYS_PATH_XP_OLD = String.Format(@"{0}\selfsigned\Windows XP\pgrcam.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGRCAM_INF_PATH_VISTA_OLD = String.Format(@"{0}\selfsigned\Windows Vista\pgrcam.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGRCAM_SYS_PATH_VISTA_OLD = String.Format(@"{0}\selfsigned\Windows Vista\pgrcam.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGRCAM_INF_PATH_WIN7_OLD = String.Format(@"{0}\selfsigned\Windows 7\pgrcam.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_PGRCAM_SYS_PATH_WIN7_OLD = String.Format(@"{0}\selfsigned\Windows 7\pgrcam.sys", pgrDriverPath);

        /* Signed INF Paths */
        internal static readonly string SIGNED_PGRCAM_INF_PATH_XP = String.Format(@"{0}\signed\Windows XP\PGRCam\pgrcams.inf", pgrDriverPath);
        /// <summary>
        /// All six signed INF entries in this group use pgrcams.inf, across the three releases in
        /// both layouts, while every SYS entry uses pgrcam.sys.
        /// </summary>
        internal static readonly string SIGNED_PGRCAM_SYS_PATH_XP = String.Format(@"{0}\signed\Windows XP\PGRCam\pgrcam.sys", pgrDriverPath);
        internal static readonly string SIGNED_PGRCAM_INF_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\PGRCam\pgrcams.inf", pgrDriverPath);
        internal static readonly string SIGNED_PGRCAM_SYS_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\PGRCam\pgrcam.sys", pgrDriverPath);
        internal static readonly string SIGNED_PGRCAM_INF_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\PGRCam\pgrcams.inf", pgrDriverPath);
        internal static readonly string SIGNED_PGRCAM_SYS_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\PGRCam\pgrcam.sys", pgrDriverPath);
        /// <summary>
        /// The signed _OLD entries sit directly in the release folder, for example
        /// \driver64\signed\Windows Vista\pgrcams.inf.
        /// </summary>
        internal static readonly string SIGNED_PGRCAM_INF_PATH_XP_OLD = String.Format(@"{0}\signed\Windows XP\pgrcams.inf", pgrDriverPath);
        internal static readonly string SIGNED_PGRCAM_SYS_PATH_XP_OLD = String.Format(@"{0}\signed\Windows XP\pgrcam.sys", pgrDriverPath);
        internal static readonly string SIGNED_PGRCAM_INF_PATH_VISTA_OLD = String.Format(@"{0}\signed\Windows Vista\pgrcams.inf", pgrDriverPath);
        internal static readonly string SIGNED_PGRCAM_SYS_PATH_VISTA_OLD = String.Format(@"{0}\signed\Windows Vista\pgrcam.sys", pgrDriverPath);
        internal static readonly string SIGNED_PGRCAM_INF_PATH_WIN7_OLD = String.Format(@"{0}\signed\Windows 7\pgrcams.inf", pgrDriverPath);
        internal static readonly string SIGNED_PGRCAM_SYS_PATH_WIN7_OLD = String.Format(@"{0}\signed\Windows 7\pgrcam.sys", pgrDriverPath);

        /// <summary>
        /// This triple points into the [Version] section instead of [Strings]. In INF files the
        /// CatalogFile key there names the driver's catalog, so the expected text is a .cat file
        /// name rather than a description.
        /// </summary>
        internal static readonly string PGRCAM_INF_SECTION = "Version";
        internal static readonly string PGRCAM_INF_KEY = "CatalogFile ";
        internal static readonly string PGRCAM_INF_GUID = "pgrcam.cat";

        // LadybugCam drivers
        /* Self-Signed INF Paths */
        internal static readonly string SELFSIGNED_LDCAM_INF_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\PGRCam\ladybug.inf", pgrDriverPath);
        /// <summary>
        /// The ladybug files share the PGRCam subfolder in the current layout and sit directly in
        /// the release folder in the _OLD layout. Only the file name separates them from the PGRCam
        /// entries, for example \driver64\selfsigned\Windows XP\PGRCam\ladybug.sys.
        /// </summary>
        internal static readonly string SELFSIGNED_LDCAM_SYS_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\PGRCam\ladybug.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_LDCAM_INF_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\PGRCam\ladybug.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_LDCAM_SYS_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\PGRCam\ladybug.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_LDCAM_INF_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\PGRCam\ladybug.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_LDCAM_SYS_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\PGRCam\ladybug.sys", pgrDriverPath);
        /// <summary>
        /// The _OLD self-signed entries drop the PGRCam folder, so this one resolves to
        /// \driver64\selfsigned\Windows XP\ladybug.inf.
        /// </summary>
        internal static readonly string SELFSIGNED_LDCAM_INF_PATH_XP_OLD = String.Format(@"{0}\selfsigned\Windows XP\ladybug.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_LDCAM_SYS_PATH_XP_OLD = String.Format(@"{0}\selfsigned\Windows XP\ladybug.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_LDCAM_INF_PATH_VISTA_OLD = String.Format(@"{0}\selfsigned\Windows Vista\ladybug.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_LDCAM_SYS_PATH_VISTA_OLD = String.Format(@"{0}\selfsigned\Windows Vista\ladybug.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_LDCAM_INF_PATH_WIN7_OLD = String.Format(@"{0}\selfsigned\Windows 7\ladybug.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_LDCAM_SYS_PATH_WIN7_OLD = String.Format(@"{0}\selfsigned\Windows 7\ladybug.sys", pgrDriverPath);

        /* Signed INF Paths */
        internal static readonly string SIGNED_LDCAM_INF_PATH_XP = String.Format(@"{0}\signed\Windows XP\PGRCam\ladybug.inf", pgrDriverPath);
        /// <summary>
        /// The signed entries mirror the self-signed ones. Later they are gathered into signed and
        /// _OLD arrays ordered XP, Vista, Windows 7, so index 2 of each array is the Windows 7
        /// path.
        /// </summary>
        internal static readonly string SIGNED_LDCAM_SYS_PATH_XP = String.Format(@"{0}\signed\Windows XP\PGRCam\ladybug.sys", pgrDriverPath);
        internal static readonly string SIGNED_LDCAM_INF_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\PGRCam\ladybug.inf", pgrDriverPath);
        internal static readonly string SIGNED_LDCAM_SYS_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\PGRCam\ladybug.sys", pgrDriverPath);
        internal static readonly string SIGNED_LDCAM_INF_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\PGRCam\ladybug.inf", pgrDriverPath);
        internal static readonly string SIGNED_LDCAM_SYS_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\PGRCam\ladybug.sys", pgrDriverPath);
        /// <summary>
        /// For example, the signed _OLD XP INF resolves to \driver64\signed\Windows XP\ladybug.inf.
        /// </summary>
        internal static readonly string SIGNED_LDCAM_INF_PATH_XP_OLD = String.Format(@"{0}\signed\Windows XP\ladybug.inf", pgrDriverPath);
        internal static readonly string SIGNED_LDCAM_SYS_PATH_XP_OLD = String.Format(@"{0}\signed\Windows XP\ladybug.sys", pgrDriverPath);
        internal static readonly string SIGNED_LDCAM_INF_PATH_VISTA_OLD = String.Format(@"{0}\signed\Windows Vista\ladybug.inf", pgrDriverPath);
        internal static readonly string SIGNED_LDCAM_SYS_PATH_VISTA_OLD = String.Format(@"{0}\signed\Windows Vista\ladybug.sys", pgrDriverPath);
        internal static readonly string SIGNED_LDCAM_INF_PATH_WIN7_OLD = String.Format(@"{0}\signed\Windows 7\ladybug.inf", pgrDriverPath);
        internal static readonly string SIGNED_LDCAM_SYS_PATH_WIN7_OLD = String.Format(@"{0}\signed\Windows 7\ladybug.sys", pgrDriverPath);

        /// <summary>
        /// This uses the same [Version] section and CatalogFile key as the PGRCam triple and
        /// differs only in the expected catalog file name.
        /// </summary>
        internal static readonly string LDCAM_INF_SECTION = "Version";
        internal static readonly string LDCAM_INF_KEY = "CatalogFile ";
        internal static readonly string LDCAM_INF_GUID = "ladybug.cat";

        /* Signed INF Paths */
        internal static readonly string[] LDCAM_INF_PATH_SIGNED = { SIGNED_LDCAM_INF_PATH_XP,
		                              SIGNED_LDCAM_INF_PATH_VISTA,
		                              SIGNED_LDCAM_INF_PATH_WIN7 };
      
        /* Self-Signed INF Paths */
        internal static readonly string[] LDCAM_INF_PATH_SELFSIGNED = { SELFSIGNED_LDCAM_INF_PATH_XP,
		                              SELFSIGNED_LDCAM_INF_PATH_VISTA,
		                              SELFSIGNED_LDCAM_INF_PATH_WIN7 };

        /* Signed INF Paths */
        internal static readonly string[] LDCAM_INF_PATH_SIGNED_OLD = { SIGNED_LDCAM_INF_PATH_XP_OLD,
		                              SIGNED_LDCAM_INF_PATH_VISTA_OLD,
		                              SIGNED_LDCAM_INF_PATH_WIN7_OLD };
      
        /* Self-Signed INF Paths */
        internal static readonly string[] LDCAM_INF_PATH_SELFSIGNED_OLD = { SELFSIGNED_LDCAM_INF_PATH_XP_OLD,
		                              SELFSIGNED_LDCAM_INF_PATH_VISTA_OLD,
		                              SELFSIGNED_LDCAM_INF_PATH_WIN7_OLD };

        // FlyStream
        internal static readonly string FLYSTREAM_INF_PATH = @"\driver\PGRStrm.inf";
        /// <summary>
        /// Unlike the \driver64 families, these sit under a fixed \driver folder with no signing or
        /// release level, so there is one INF/SYS pair instead of one per Windows release.
        /// </summary>
        internal static readonly string FLYSTREAM_SYS_PATH = @"\driver\PGRStrm.sys";
        /// <summary>
        /// Lookup triple in the [Strings] section. Here the key names a custom property set entry
        /// rather than a service description.
        /// </summary>
        internal static readonly string FLYSTREAM_INF_SECTION = "Strings";
        internal static readonly string FLYSTREAM_INF_KEY = "PlugIn_PROPSETID_CUSTOM";
        internal static readonly string FLYSTREAM_INF_GUID = "PGR Streaming Custom Property Set";

        /* Microsoft Camera Drivers INF and SYS Paths  */
        internal static readonly string MICROSOFTCAM_INF_PATH = @"\image.inf";
        /// <summary>
        /// The SYS fragment sits under \drivers while its INF partner above is the bare \image.inf,
        /// so the two do not share a folder relative to a common base.
        /// </summary>
        internal static readonly string MICROSOFTCAM_SYS_PATH = @"\drivers\sonydcam.sys";

        /* Matrox Camera Driver INF and SYS Paths  */
        internal static readonly string MATROX_INF_PATH = @"\drivers\win2000\image_mtx.inf";

        // NI-1394 drivers
        internal static readonly string NI_1394CAM_INF_PATH = @"\NI-IMAQdx\Staging\NI-IMAQdx\niimaqdxk.inf";
        /// <summary>
        /// From here on the third-party entries keep their own folder layouts as literal strings
        /// instead of building them from pgrDriverPath; this pair lives under a staging tree.
        /// </summary>
        internal static readonly string NI_1394CAM_SYS_PATH = @"\NI-IMAQdx\Staging\NI-IMAQdx\niimaqdxk..sys";
        /// <summary>
        /// Lookup triple: a service-description key in [Strings] and the text expected for it.
        /// </summary>
        internal static readonly string NI_1394CAM_INF_SECTION = "Strings";
        internal static readonly string NI_1394CAM_INF_KEY = "niimaqdxkw.SvcDesc";
        internal static readonly string NI_1394CAM_GUID_STRING = "NI-IMAQdx FireWire Driver";

        // Cognex drivers
        internal static readonly string COGNEX_INF_PATH = @"\common\drivers\mvsdcam.inf";
        /// <summary>
        /// A fixed \common\drivers folder. The INF and SYS file names are unrelated here, so
        /// neither can be derived from the other.
        /// </summary>
        internal static readonly string COGNEX_SYS_PATH = @"\common\drivers\cogdcam.sys";
        internal static readonly string COGNEX_INF_SECTION = "Strings";
        /// <summary>
        /// The key names an interface identifier entry in [Strings] rather than a description.
        /// </summary>
        internal static readonly string COGNEX_INF_KEY = "cogdcam.InterfaceGUID";
        /// <summary>
        /// Stored as a string literal, not as a System.Guid, so it keeps its exact spelling, braces
        /// and mixed letter case.
        /// </summary>
        internal static readonly string COGNEX_GUID_STRING = "{14F7FFE5-9B45-4bce-B72B-420851295EAB}";

        // CMU drivers
        internal static readonly string CMU_INF_PATH = @"\Driver\1394Camera.inf";
        /// <summary>
        /// A fixed \Driver folder holds this pair, and again the INF and SYS names are unrelated.
        /// </summary>
        internal static readonly string CMU_SYS_PATH = @"\Driver\1394cmdr.sys";
        internal static readonly string CMU_INF_SECTION = "Strings";
        /// <summary>
        /// The key names a provider string in [Strings], so the expected text below is the provider
        /// name rather than a service description.
        /// </summary>
        internal static readonly string CMU_INF_KEY = "CMUProv";
        internal static readonly string CMU_GUID_STRING = "Carnegie Mellon University";

        /// <summary>
        /// Parallel arrays with one slot per camera driver family. Index 0 is the [Version]
        /// CatalogFile triple, and indexes 1 to 3 are the [Strings] triples declared just above, in
        /// that order. For example, index 0 reads "Version", "CatalogFile ", "pgrcam.cat", and
        /// index 3 reads "Strings", "CMUProv" and the provider text. A slot's section, key and
        /// expected text belong together, so adding, removing or reordering an entry has to happen
        /// in all three arrays at the same index.
        /// </summary>
        internal static readonly string[] FIREWIRE_CAM_INF_SECTION = { PGRCAM_INF_SECTION, NI_1394CAM_INF_SECTION, COGNEX_INF_SECTION, CMU_INF_SECTION };
        /// <summary>
        /// Keys, aligned by index with the section names above.
        /// </summary>
        internal static readonly string[] FIREWIRE_CAM_INF_KEY = { PGRCAM_INF_KEY, NI_1394CAM_INF_KEY, COGNEX_INF_KEY, CMU_INF_KEY };
        /// <summary>
        /// Expected texts, aligned by index with the sections and keys above. The values are a mix
        /// of a catalog file name, descriptions and a braced identifier.
        /// </summary>
        internal static readonly string[] FIREWIRE_CAM_INF_GUID = { PGRCAM_INF_GUID, NI_1394CAM_GUID_STRING, COGNEX_GUID_STRING, CMU_GUID_STRING };

        // PGRCam cameras
        /* Signed INF Paths */
        internal static readonly string[] PGRCAM_INF_PATH_SIGNED = { SIGNED_PGRCAM_INF_PATH_XP,
		                            SIGNED_PGRCAM_INF_PATH_VISTA,
		                            SIGNED_PGRCAM_INF_PATH_WIN7 };
      
        /* Self-Signed INF Paths */
        internal static readonly string[] PGRCAM_INF_PATH_SELFSIGNED = { SELFSIGNED_PGRCAM_INF_PATH_XP,
		                            SELFSIGNED_PGRCAM_INF_PATH_VISTA,
		                            SELFSIGNED_PGRCAM_INF_PATH_WIN7 };

        /* Signed INF Paths */
        internal static readonly string[] PGRCAM_INF_PATH_SIGNED_OLD = { SIGNED_PGRCAM_INF_PATH_XP_OLD,
		                            SIGNED_PGRCAM_INF_PATH_VISTA_OLD,
		                            SIGNED_PGRCAM_INF_PATH_WIN7_OLD };
      
        /* Self-Signed INF Paths */
        internal static readonly string[] PGRCAM_INF_PATH_SELFSIGNED_OLD = { SELFSIGNED_PGRCAM_INF_PATH_XP_OLD,
		                            SELFSIGNED_PGRCAM_INF_PATH_VISTA_OLD,
		                            SELFSIGNED_PGRCAM_INF_PATH_WIN7_OLD };

        // Microsoft cameras
        internal static readonly string MICROSOFT_1394CAM_INF_PATH = MICROSOFTCAM_INF_PATH;

        // USB Pro
        /* Self-Signed INF Paths */
        internal static readonly string SELFSIGNED_USBPRO_INF_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\UsbPro\pgrxhci.inf", pgrDriverPath);
        /// <summary>
        /// The UsbPro family uses the same signing and release layout as the others but has no _OLD
        /// variants, so its INF arrays cover only the current layout, in signed and self-signed
        /// form. In this group the INF and SYS files differ only by extension.
        /// </summary>
        internal static readonly string SELFSIGNED_USBPRO_SYS_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\UsbPro\pgrxhci.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBPRO_INF_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\UsbPro\pgrxhci.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBPRO_SYS_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\UsbPro\pgrxhci.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBPRO_INF_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\UsbPro\pgrxhci.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBPRO_SYS_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\UsbPro\pgrxhci.sys", pgrDriverPath);

        /* Signed INF Paths */
        internal static readonly string SIGNED_USBPRO_INF_PATH_XP = String.Format(@"{0}\signed\Windows XP\UsbPro\pgrxhci.inf", pgrDriverPath);
        /// <summary>
        /// The signed entries mirror the self-signed ones, for example \driver64\signed\Windows
        /// 7\UsbPro\pgrxhci.sys.
        /// </summary>
        internal static readonly string SIGNED_USBPRO_SYS_PATH_XP = String.Format(@"{0}\signed\Windows XP\UsbPro\pgrxhci.sys", pgrDriverPath);
        internal static readonly string SIGNED_USBPRO_INF_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\UsbPro\pgrxhci.inf", pgrDriverPath);
        internal static readonly string SIGNED_USBPRO_SYS_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\UsbPro\pgrxhci.sys", pgrDriverPath);
        internal static readonly string SIGNED_USBPRO_INF_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\UsbPro\pgrxhci.inf", pgrDriverPath);
        internal static readonly string SIGNED_USBPRO_SYS_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\UsbPro\pgrxhci.sys", pgrDriverPath);

        /// <summary>
        /// Lookup triple: the service-description key in [Strings] and its descriptive text.
        /// </summary>
        internal static readonly string USBPRO_INF_SECTION = "Strings";
        internal static readonly string USBPRO_INF_KEY = "PGRXHCI.SVCDESC";
        internal static readonly string USBPRO_INF_GUID = "USB 3 Extensible Host Controller";

        /* Signed INF Paths */
        internal static readonly string[] USBPRO_INF_PATH_SIGNED = { SIGNED_USBPRO_INF_PATH_XP,
		                             SIGNED_USBPRO_INF_PATH_VISTA,
		                             SIGNED_USBPRO_INF_PATH_WIN7 };
      
        /* Self-Signed INF Paths */
        internal static readonly string[] USBPRO_INF_PATH_SELFSIGNED = { SELFSIGNED_USBPRO_INF_PATH_XP,
		                             SELFSIGNED_USBPRO_INF_PATH_VISTA,
		                             SELFSIGNED_USBPRO_INF_PATH_WIN7 };

        // Renesas
        internal static readonly string RENESAS_INF_PATH = String.Format(@"\Driver\{0}\nusb3xhc.inf", platform);
        /// <summary>
        /// Built from platform rather than pgrDriverPath, which gives \Driver\x64\nusb3xhc.sys. It
        /// sits beside the INF built the same way, so changing platform moves both together.
        /// </summary>
        internal static readonly string RENESAS_SYS_PATH = String.Format(@"\Driver\{0}\nusb3xhc.sys", platform);
        internal static readonly string RENESAS_INF_SECTION = "Strings";
        /// <summary>
        /// Lookup triple: a device-description key in [Strings] and the controller name paired with
        /// it.
        /// </summary>
        internal static readonly string RENESAS_INF_KEY = "NUSB3XHC.DeviceDesc";
        internal static readonly string RENESAS_GUID_STRING = "Renesas Electronics USB 3.0 Host Controller";

        // Fresco
        internal static readonly string FRESCO_INF_PATH = @"\host\FLxHCIc.inf";
        /// <summary>
        /// A fixed \host folder with no signing or release level. The INF and SYS files share the
        /// base name FLxHCIc.
        /// </summary>
        internal static readonly string FRESCO_SYS_PATH = @"\host\FLxHCIc.sys";
        internal static readonly string FRESCO_INF_SECTION = "Strings";
        /// <summary>
        /// Lookup triple keyed on a driver-description entry in [Strings].
        /// </summary>
        internal static readonly string FRESCO_INF_KEY = "FLxHCIc.DRVDESC";
        internal static readonly string FRESCO_GUID_STRING = "Fresco Logic xHCI (USB3) Controller";

        // USB3 cameras
        // Self-Signed INF Paths
        internal static readonly string SELFSIGNED_USBCAM_INF_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\PGRUsb\PGRUSBCam.inf", pgrDriverPath);
        /// <summary>
        /// USB camera files live in the PGRUsb subfolder in the current layout. In this family the
        /// INF and SYS names differ only by extension: PGRUSBCam.inf and PGRUSBCam.sys.
        /// </summary>
        internal static readonly string SELFSIGNED_USBCAM_SYS_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\PGRUsb\PGRUSBCam.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBCAM_INF_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\PGRUsb\PGRUSBCam.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBCAM_SYS_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\PGRUsb\PGRUSBCam.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBCAM_INF_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\PGRUsb\PGRUSBCam.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBCAM_SYS_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\PGRUsb\PGRUSBCam.sys", pgrDriverPath);
        /// <summary>
        /// The _OLD entries put the same names straight into the release folder, for example
        /// \driver64\selfsigned\Windows 7\PGRUSBCam.sys.
        /// </summary>
        internal static readonly string SELFSIGNED_USBCAM_INF_PATH_XP_OLD = String.Format(@"{0}\selfsigned\Windows XP\PGRUSBCam.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBCAM_SYS_PATH_XP_OLD = String.Format(@"{0}\selfsigned\Windows XP\PGRUSBCam.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBCAM_INF_PATH_VISTA_OLD = String.Format(@"{0}\selfsigned\Windows Vista\PGRUSBCam.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBCAM_SYS_PATH_VISTA_OLD = String.Format(@"{0}\selfsigned\Windows Vista\PGRUSBCam.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBCAM_INF_PATH_WIN7_OLD = String.Format(@"{0}\selfsigned\Windows 7\PGRUSBCam.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_USBCAM_SYS_PATH_WIN7_OLD = String.Format(@"{0}\selfsigned\Windows 7\PGRUSBCam.sys", pgrDriverPath);

        // Signed INF Paths
        internal static readonly string SIGNED_USBCAM_INF_PATH_XP = String.Format(@"{0}\signed\Windows XP\PGRUsb\PGRUSBCam.inf", pgrDriverPath);
        /// <summary>
        /// The signed entries mirror the self-signed ones. Their INF paths, current and _OLD, are
        /// gathered into arrays ordered XP, Vista, Windows 7 after the triple below.
        /// </summary>
        internal static readonly string SIGNED_USBCAM_SYS_PATH_XP = String.Format(@"{0}\signed\Windows XP\PGRUsb\PGRUSBCam.sys", pgrDriverPath);
        internal static readonly string SIGNED_USBCAM_INF_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\PGRUsb\PGRUSBCam.inf", pgrDriverPath);
        internal static readonly string SIGNED_USBCAM_SYS_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\PGRUsb\PGRUSBCam.sys", pgrDriverPath);
        internal static readonly string SIGNED_USBCAM_INF_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\PGRUsb\PGRUSBCam.inf", pgrDriverPath);
        internal static readonly string SIGNED_USBCAM_SYS_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\PGRUsb\PGRUSBCam.sys", pgrDriverPath);
        /// <summary>
        /// For example, the signed _OLD XP path resolves to \driver64\signed\Windows
        /// XP\PGRUSBCam.inf.
        /// </summary>
        internal static readonly string SIGNED_USBCAM_INF_PATH_XP_OLD = String.Format(@"{0}\signed\Windows XP\PGRUSBCam.inf", pgrDriverPath);
        internal static readonly string SIGNED_USBCAM_SYS_PATH_XP_OLD = String.Format(@"{0}\signed\Windows XP\PGRUSBCam.sys", pgrDriverPath);
        internal static readonly string SIGNED_USBCAM_INF_PATH_VISTA_OLD = String.Format(@"{0}\signed\Windows Vista\PGRUSBCam.inf", pgrDriverPath);
        internal static readonly string SIGNED_USBCAM_SYS_PATH_VISTA_OLD = String.Format(@"{0}\signed\Windows Vista\PGRUSBCam.sys", pgrDriverPath);
        internal static readonly string SIGNED_USBCAM_INF_PATH_WIN7_OLD = String.Format(@"{0}\signed\Windows 7\PGRUSBCam.inf", pgrDriverPath);
        internal static readonly string SIGNED_USBCAM_SYS_PATH_WIN7_OLD = String.Format(@"{0}\signed\Windows 7\PGRUSBCam.sys", pgrDriverPath);

        /// <summary>
        /// Lookup triple: the service-description key in [Strings] and its descriptive text.
        /// </summary>
        internal static readonly string USBCAM_INF_SECTION = "Strings";
        internal static readonly string USBCAM_INF_KEY = "PGRUSBCam.SvcDesc";
        internal static readonly string USBCAM_INF_GUID = "PGR USB Camera";

        // Signed INF Paths
        internal static readonly string[] USBCAM_INF_PATH_SIGNED = { SIGNED_USBCAM_INF_PATH_XP,
		                              SIGNED_USBCAM_INF_PATH_VISTA,
		                              SIGNED_USBCAM_INF_PATH_WIN7 };
      
        // Self-Signed INF Paths
        internal static readonly string[] USBCAM_INF_PATH_SELFSIGNED = { SELFSIGNED_USBCAM_INF_PATH_XP,
		                              SELFSIGNED_USBCAM_INF_PATH_VISTA,
		                              SELFSIGNED_USBCAM_INF_PATH_WIN7 };

        // Signed INF Paths
        internal static readonly string[] USBCAM_INF_PATH_SIGNED_OLD = { SIGNED_USBCAM_INF_PATH_XP_OLD,
		                              SIGNED_USBCAM_INF_PATH_VISTA_OLD,
		                              SIGNED_USBCAM_INF_PATH_WIN7_OLD };
      
        // Self-Signed INF Paths
        internal static readonly string[] USBCAM_INF_PATH_SELFSIGNED_OLD = { SELFSIGNED_USBCAM_INF_PATH_XP_OLD,
		                              SELFSIGNED_USBCAM_INF_PATH_VISTA_OLD,
		                              SELFSIGNED_USBCAM_INF_PATH_WIN7_OLD };

        /* GigE Pro */
        /* Self-Signed INF Paths */
        internal static readonly string SELFSIGNED_GIGEPRO_INF_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\GigEPro\PGRGigEPro.inf", pgrDriverPath);
        /// <summary>
        /// The GigEPro subfolder is used only in the current layout, as with the UsbPro family. In
        /// this group the INF and SYS files differ only by extension.
        /// </summary>
        internal static readonly string SELFSIGNED_GIGEPRO_SYS_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\GigEPro\PGRGigEPro.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGEPRO_INF_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\GigEPro\PGRGigEPro.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGEPRO_SYS_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\GigEPro\PGRGigEPro.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGEPRO_INF_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\GigEPro\PGRGigEPro.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGEPRO_SYS_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\GigEPro\PGRGigEPro.sys", pgrDriverPath);

        /* Signed INF Paths */
        internal static readonly string SIGNED_GIGEPRO_INF_PATH_XP = String.Format(@"{0}\signed\Windows XP\GigEPro\PGRGigEPro.inf", pgrDriverPath);
        /// <summary>
        /// The signed entries mirror the self-signed ones, for example \driver64\signed\Windows
        /// XP\GigEPro\PGRGigEPro.inf.
        /// </summary>
        internal static readonly string SIGNED_GIGEPRO_SYS_PATH_XP = String.Format(@"{0}\signed\Windows XP\GigEPro\PGRGigEPro.sys", pgrDriverPath);
        internal static readonly string SIGNED_GIGEPRO_INF_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\GigEPro\PGRGigEPro.inf", pgrDriverPath);
        internal static readonly string SIGNED_GIGEPRO_SYS_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\GigEPro\PGRGigEPro.sys", pgrDriverPath);
        internal static readonly string SIGNED_GIGEPRO_INF_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\GigEPro\PGRGigEPro.inf", pgrDriverPath);
        internal static readonly string SIGNED_GIGEPRO_SYS_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\GigEPro\PGRGigEPro.sys", pgrDriverPath);

        /// <summary>
        /// Lookup triple: the service-description key in [Strings] and the capture driver's
        /// descriptive text.
        /// </summary>
        internal static readonly string GIGEPRO_INF_SECTION = "Strings";
        internal static readonly string GIGEPRO_INF_KEY = "PGRGigEPro.SvcDesc";
        internal static readonly string GIGEPRO_INF_GUID = "NorraTor GigE Pro Capture Driver";

        /* Signed INF Paths */
        internal static readonly string[] GIGEPRO_INF_PATH_SIGNED = { SIGNED_GIGEPRO_INF_PATH_XP,
		                             SIGNED_GIGEPRO_INF_PATH_VISTA,
		                             SIGNED_GIGEPRO_INF_PATH_WIN7 };
      
        /* Self-Signed INF Paths */
        internal static readonly string[] GIGEPRO_INF_PATH_SELFSIGNED = { SELFSIGNED_GIGEPRO_INF_PATH_XP,
		                             SELFSIGNED_GIGEPRO_INF_PATH_VISTA,
		                             SELFSIGNED_GIGEPRO_INF_PATH_WIN7 };

        /* GigE */
        /* Self-Signed INF Paths */
        internal static readonly string SELFSIGNED_GIGE_INF_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\PGRGigE\PGRGigE.inf", pgrDriverPath);
        /// <summary>
        /// The GigE family uses the PGRGigE subfolder in the current layout and, unlike GigEPro,
        /// also declares _OLD entries further down.
        /// </summary>
        internal static readonly string SELFSIGNED_GIGE_SYS_PATH_XP = String.Format(@"{0}\selfsigned\Windows XP\PGRGigE\PGRGigE.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGE_INF_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\PGRGigE\PGRGigE.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGE_SYS_PATH_VISTA = String.Format(@"{0}\selfsigned\Windows Vista\PGRGigE\PGRGigE.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGE_INF_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\PGRGigE\PGRGigE.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGE_SYS_PATH_WIN7 = String.Format(@"{0}\selfsigned\Windows 7\PGRGigE\PGRGigE.sys", pgrDriverPath);

        /* Signed INF Paths */
        internal static readonly string SIGNED_GIGE_INF_PATH_XP = String.Format(@"{0}\signed\Windows XP\PGRGigE\PGRGigE.inf", pgrDriverPath);
        /// <summary>
        /// The signed entries mirror the self-signed ones. Only the signed INF paths are collected
        /// into arrays below, one array for each layout.
        /// </summary>
        internal static readonly string SIGNED_GIGE_SYS_PATH_XP = String.Format(@"{0}\signed\Windows XP\PGRGigE\PGRGigE.sys", pgrDriverPath);
        internal static readonly string SIGNED_GIGE_INF_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\PGRGigE\PGRGigE.inf", pgrDriverPath);
        internal static readonly string SIGNED_GIGE_SYS_PATH_VISTA = String.Format(@"{0}\signed\Windows Vista\PGRGigE\PGRGigE.sys", pgrDriverPath);
        internal static readonly string SIGNED_GIGE_INF_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\PGRGigE\PGRGigE.inf", pgrDriverPath);
        internal static readonly string SIGNED_GIGE_SYS_PATH_WIN7 = String.Format(@"{0}\signed\Windows 7\PGRGigE\PGRGigE.sys", pgrDriverPath);

        /* Self-Signed INF Paths */
        internal static readonly string SELFSIGNED_GIGE_INF_PATH_XP_OLD = String.Format(@"{0}\selfsigned\Windows XP\PGRGigE.inf", pgrDriverPath);
        /// <summary>
        /// The _OLD self-signed entries drop the PGRGigE folder, so this one resolves to
        /// \driver64\selfsigned\Windows XP\PGRGigE.sys.
        /// </summary>
        internal static readonly string SELFSIGNED_GIGE_SYS_PATH_XP_OLD = String.Format(@"{0}\selfsigned\Windows XP\PGRGigE.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGE_INF_PATH_VISTA_OLD = String.Format(@"{0}\selfsigned\Windows Vista\PGRGigE.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGE_SYS_PATH_VISTA_OLD = String.Format(@"{0}\selfsigned\Windows Vista\PGRGigE.sys", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGE_INF_PATH_WIN7_OLD = String.Format(@"{0}\selfsigned\Windows 7\PGRGigE.inf", pgrDriverPath);
        internal static readonly string SELFSIGNED_GIGE_SYS_PATH_WIN7_OLD = String.Format(@"{0}\selfsigned\Windows 7\PGRGigE.sys", pgrDriverPath);

        /* Signed INF Paths */
        internal static readonly string SIGNED_GIGE_INF_PATH_XP_OLD = String.Format(@"{0}\signed\Windows XP\PGRGigE.inf", pgrDriverPath);
        /// <summary>
        /// The _OLD signed entries drop the PGRGigE folder in the same way, for example
        /// \driver64\signed\Windows Vista\PGRGigE.inf.
        /// </summary>
        internal static readonly string SIGNED_GIGE_SYS_PATH_XP_OLD = String.Format(@"{0}\signed\Windows XP\PGRGigE.sys", pgrDriverPath);
        internal static readonly string SIGNED_GIGE_INF_PATH_VISTA_OLD = String.Format(@"{0}\signed\Windows Vista\PGRGigE.inf", pgrDriverPath);
        internal static readonly string SIGNED_GIGE_SYS_PATH_VISTA_OLD = String.Format(@"{0}\signed\Windows Vista\PGRGigE.sys", pgrDriverPath);
        internal static readonly string SIGNED_GIGE_INF_PATH_WIN7_OLD = String.Format(@"{0}\signed\Windows 7\PGRGigE.inf", pgrDriverPath);
        internal static readonly string SIGNED_GIGE_SYS_PATH_WIN7_OLD = String.Format(@"{0}\signed\Windows 7\PGRGigE.sys", pgrDriverPath);

        /* Signed INF Paths */
        internal static readonly string[] GIGE_INF_PATH_SIGNED = { SIGNED_GIGE_INF_PATH_XP,
		                             SIGNED_GIGE_INF_PATH_VISTA,
		                             SIGNED_GIGE_INF_PATH_WIN7 };
      
        /* Signed INF Paths */
        internal static readonly string[] GIGE_INF_PATH_SIGNED_OLD = { SIGNED_GIGE_INF_PATH_XP_OLD,
		                             SIGNED_GIGE_INF_PATH_VISTA_OLD,
		                             SIGNED_GIGE_INF_PATH_WIN7_OLD };
      
        /// <summary>
        /// A mutable value type that bundles three strings describing one INF-based driver. Because
        /// it is a struct, it is copied on assignment and when passed by value. A change made to a
        /// copy, such as a local read out of an array, does not reach the stored element. Its
        /// default value has all three fields null.
        /// </summary>
        public struct DriverInfInfo {
            public String Provider;
            public String Name;
            public String Path;

            /// <summary>
            /// Assigns all three fields from the arguments exactly as given; a null argument stays
            /// null in the field.
            /// </summary>
            public DriverInfInfo(String provider, String name, String path)
            {
                Provider = provider;
                Name = name;
                Path = path;
            }
        };

        // NI-Gige drivers
        internal static readonly string NI_GIGECARD_INF_PATH = @"\NI-IMAQdx\Staging\NI GigE Vision\nigevk.inf";
        /// <summary>
        /// Literal paths under the same staging tree as the other third-party entries, in a folder
        /// whose name contains spaces. The INF and SYS files share the base name nigevk.
        /// </summary>
        internal static readonly string NI_GIGECARD_SYS_PATH = @"\NI-IMAQdx\Staging\NI GigE Vision\nigevk.sys";
        internal static readonly string NI_GIGECARD_INF_SECTION = "Strings";
        /// <summary>
        /// Lookup triple keyed on a plain ServiceDescription entry in [Strings].
        /// </summary>
        internal static readonly string NI_GIGECARD_INF_KEY = "ServiceDescription";
        internal static readonly string NI_GIGECARD_INF_GUID = "National Instruments GigE Vision Driver";

        // Intel-Gigecard drivers
        internal static readonly string INTEL_GIGECARD_INF_SECTION = "Strings";
        /// <summary>
        /// Only a lookup triple is declared for this adapter, with no INF or SYS path. The key
        /// names a device-description entry in [Strings].
        /// </summary>
        internal static readonly string INTEL_GIGECARD_INF_KEY = "EA01FNC.DeviceDesc";
        /// <summary>
        /// The expected text is the adapter's descriptive name, kept verbatim, including its
        /// registered-mark characters.
        /// </summary>
        internal static readonly string INTEL_GIGECARD_INF_GUID = "Intel(R) Gigabit CT Desktop Adapter";
    }
}

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SevenZip;

using Common;

using PluggableScannerBase;

namespace AdvanceEngine
{
    /// <summary>
    /// Static calls for interacting with the scanner core.
    /// </summary>
    [Localizable(false)] // suppress Visual Studio localization warnings
    internal class AdvanceCore
    {

        // Bindings to native DLL

        [DllImport("SLP3DViewer.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32
           CC_CalcMarkerCoords(
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_CameraCalibSettings,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_markersIn1,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_markersIn2,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string meshFileName,
               float minScanDepth,
               float maxScanDepth,
               float scaleFX,
               float scaleFY,
               float scaleFZ,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_outMarkerFile);

        /// <summary>Get the parameters of the rotary table.</summary>
        /// <param name="a_CameraCalibSettings">Text file containing camera calibration values.</param>
        /// <param name="calibRotaryFile">Output text file containing the rotary table calibration values.</param>
        /// <param name="axis">V direction of the rotary table.</param>
        /// <param name="boardWidth">Width of the corner pattern board.</param>
        /// <param name="boardHeight">Height of the corner pattern board.</param>
        /// <param name="scaleFX">Scale factor of the camera's intrinsic parameter f/x in the Camera Calibration.</param>
        /// <param name="scaleFY">Scale factor of the camera's intrinsic parameter f/y in the Camera Calibration.</param>
        /// <param name="scaleFZ">Scale factor for the calibration volume when calibrating settings.</param>
        /// <param name="calFiles1">Input aggregated file containing camera2's segment range and the image file names of the first scan.</param>
        /// <param name="calFiles2">Input aggregated file containing camera2's segment range and the image file names of the second scan.</param>
        /// <param name="nFiles">Number of input images loaded.</param>
        /// <returns>False is returned if there is an error.</returns>
        [DllImport("SLP3DViewer.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool
           CC_RotaryAxis(
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_CameraCalibSettings,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string calibRotaryFile,
               int axis,
               int boardWidth,
               int boardHeight,
               float scaleFX,
               float scaleFY,
               float scaleFZ,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))]
               string[] calFiles1,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))]
               string[] calFiles2,
               int nFiles);

        // ProCamUVTrace
        [DllImport("SLP3DViewer.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern
           bool CC_CamCamUVTrace(
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_IFSName,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_refTransGroup, //single
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_refTransClient, //single
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_tarTransGroup,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_tarTransClient,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_Texture,
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_CamCamCalib12, //single
               [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))]
               string a_CamCamCalib13, //single
               float scaleFX, float scaleFY, float scaleFZ);

        // ProCamUVTrace
        [DllImport("SLP3DViewer.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern
           bool CC_UVTrace([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))] string[] a_refIFSNames,
                           int nRef,
                           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))] string[] a_refTransGroups,
                           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))] string[] a_refTransClients,
                           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string a_tarIFSName,
                           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string a_tarTransGroup,
                           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string a_tarTransClient,
                           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))] string[] a_Textures,
                           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))] string[] a_CamCamCalibs12,
                           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))] string[] a_CamCamCalibs13,
                           float scaleFX,
                           float scaleFY,
                           float scaleFZ,
                           int txtHight,
                           int txtWidth,
                           [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string a_txtName);

        [DllImport("SLP3DViewer.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern
           bool TR_Color2Texture([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string a_IFSName,
                             int txtHight, int txtWidth,
                             [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string a_txtName);
    }
}

/*
 * Declares the native movie library entry points, called with the C calling convention, and the
 * interface the add-in uses to reach them.
 */
using System;
using System.Runtime.InteropServices;

namespace QuickTime
{
    public interface IUnsafeNativeMethods
    {
        IntPtr OpenQT(string fileName, string bitmapName, int width, int height, int bitsPerPixel, float frameRate);
        int AppendFrame(IntPtr quickTime);
        void CloseQT(IntPtr quickTime);
    }

    internal static class UnsafeNativeMethods
    {
        /// <summary>
        /// Both strings are marshalled as single-byte ANSI text; with best-fit mapping off and
        /// ThrowOnUnmappableChar on, a name holding a character with no ANSI equivalent raises an
        /// exception instead of being silently replaced.
        /// </summary>
        [DllImport(@"..\..\AddIns\QuickTime\Movie.dll", CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern IntPtr OpenQT([MarshalAs(UnmanagedType.LPStr)] string fileName, [MarshalAs(UnmanagedType.LPStr)] string bitmapName, int width, int height, int bitsPerPixel, float frameRate);

        [DllImport(@"..\..\AddIns\QuickTime\Movie.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AppendFrame(IntPtr quickTime);

        [DllImport(@"..\..\AddIns\QuickTime\Movie.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseQT(IntPtr quickTime);
    }
}

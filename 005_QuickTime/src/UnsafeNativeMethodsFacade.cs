/*
 * Forwards each call unchanged to the static native imports, so the add-in reaches the native API
 * only through the IUnsafeNativeMethods interface and another implementation can be put in its
 * place.
 */
using System;

namespace QuickTime
{
    public class UnsafeNativeMethodsFacade : IUnsafeNativeMethods
    {
        public IntPtr OpenQT(string fileName, string bitmapName, int width, int height, int bitsPerPixel, float frameRate)
        {
            return UnsafeNativeMethods.OpenQT(fileName, bitmapName, width, height, bitsPerPixel, frameRate);
        }

        public int AppendFrame(IntPtr quickTime)
        {
            return UnsafeNativeMethods.AppendFrame(quickTime);
        }

        public void CloseQT(IntPtr quickTime)
        {
            UnsafeNativeMethods.CloseQT(quickTime);
        }
    }
}

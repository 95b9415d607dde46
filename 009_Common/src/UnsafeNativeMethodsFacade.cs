/*
 * Exposes native memory copy and window messaging through IUnsafeNativeMethods; the facade
 * forwards each call unchanged to P/Invoke declarations, so callers can depend on the interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Common
{
    public class UnsafeNativeMethodsFacade : IUnsafeNativeMethods
    {
        public IntPtr MemoryCopy(IntPtr destination, IntPtr source, int count)
        {
            return UnsafeNativeMethods.memcpy(destination, source, count);
        }

        public IntPtr SendMessage(IntPtr handle, int msg, IntPtr parameter1, IntPtr parameter2)
        {
            return UnsafeNativeMethods.SendMessage(handle, msg, parameter1, parameter2);
        }
    }

    internal static class UnsafeNativeMethods
    {
        /// <summary>
        /// The C runtime uses Cdecl; count is in bytes, and both regions must hold that many bytes.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr memcpy(IntPtr dest, IntPtr src, int count);

        /// <summary>
        /// SendMessage waits until the target window handles the message and returns its result.
        /// </summary>
        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr SendMessage(IntPtr handle, int msg, IntPtr parameter1, IntPtr parameter2);
    }

    public interface IUnsafeNativeMethods
    {
        IntPtr MemoryCopy(IntPtr destination, IntPtr source, int count);

        IntPtr SendMessage(IntPtr handle, int msg, IntPtr parameter1, IntPtr parameter2);
    }
}

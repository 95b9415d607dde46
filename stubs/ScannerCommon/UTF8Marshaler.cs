// Stand-in for the scanner host's Common library (UTF8Marshaler, UTF8ArrayMarshaler): pass strings and
// string arrays to the native core as UTF-8.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Common
{
    public class UTF8Marshaler : ICustomMarshaler
    {
        private static readonly UTF8Marshaler instance = new UTF8Marshaler();
        public static ICustomMarshaler GetInstance(string cookie) { return instance; }

        internal static IntPtr ToNative(string s)
        {
            if (s == null) return IntPtr.Zero;
            var bytes = Encoding.UTF8.GetBytes(s);
            var ptr = Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, ptr, bytes.Length);
            Marshal.WriteByte(ptr, bytes.Length, 0);
            return ptr;
        }

        internal static string FromNative(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero) return null;
            int n = 0;
            while (Marshal.ReadByte(ptr, n) != 0) n++;
            var bytes = new byte[n];
            Marshal.Copy(ptr, bytes, 0, n);
            return Encoding.UTF8.GetString(bytes);
        }

        public IntPtr MarshalManagedToNative(object managed) { return ToNative((string)managed); }
        public object MarshalNativeToManaged(IntPtr native) { return FromNative(native); }
        public void CleanUpNativeData(IntPtr native) { if (native != IntPtr.Zero) Marshal.FreeHGlobal(native); }
        public void CleanUpManagedData(object managed) { }
        public int GetNativeDataSize() { return -1; }
    }

    public class UTF8ArrayMarshaler : ICustomMarshaler
    {
        private static readonly UTF8ArrayMarshaler instance = new UTF8ArrayMarshaler();
        private readonly Dictionary<IntPtr, int> counts = new Dictionary<IntPtr, int>();
        public static ICustomMarshaler GetInstance(string cookie) { return instance; }

        public IntPtr MarshalManagedToNative(object managed)
        {
            var strings = (string[])managed;
            if (strings == null) return IntPtr.Zero;
            var array = Marshal.AllocHGlobal(IntPtr.Size * (strings.Length + 1));
            for (int i = 0; i < strings.Length; i++)
                Marshal.WriteIntPtr(array, i * IntPtr.Size, UTF8Marshaler.ToNative(strings[i]));
            Marshal.WriteIntPtr(array, strings.Length * IntPtr.Size, IntPtr.Zero);
            lock (counts) counts[array] = strings.Length;
            return array;
        }

        public object MarshalNativeToManaged(IntPtr native) { return null; }

        public void CleanUpNativeData(IntPtr native)
        {
            if (native == IntPtr.Zero) return;
            int n;
            lock (counts) { n = counts[native]; counts.Remove(native); }
            for (int i = 0; i < n; i++)
            {
                var s = Marshal.ReadIntPtr(native, i * IntPtr.Size);
                if (s != IntPtr.Zero) Marshal.FreeHGlobal(s);
            }
            Marshal.FreeHGlobal(native);
        }

        public void CleanUpManagedData(object managed) { }
        public int GetNativeDataSize() { return -1; }
    }
}

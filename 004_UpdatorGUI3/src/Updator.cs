/*
 * Declares Cdecl callback signatures through which unmanaged code can report text messages and
 * progress percentages.
 */
using System.Runtime.InteropServices;

namespace UpdatorGUI3
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void UpdatorMessageEventHandler(string message);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void UpdatorProgressEventHandler(string action, int globalPercent, int currentPercent);
}

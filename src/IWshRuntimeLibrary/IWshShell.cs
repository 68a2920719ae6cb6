/*
 * A late-bound COM dispatch interface that exposes only shortcut creation, marked with
 * TypeIdentifier for type equivalence.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport]
    [Guid("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface IWshShell
    {
        /// <summary>
        /// Calls go through IDispatch to dispatch ID 1002, the path is sent as a BSTR, and the
        /// result comes back as a dispatch object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In][MarshalAs(UnmanagedType.BStr)] string PathLink);
    }
}

/*
 * A COM interface that code can instantiate with new, which the CoClass attribute maps to
 * WshShellClass.
 */
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport]
    [CoClass(typeof(WshShellClass))]
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [TypeIdentifier]
    public interface WshShell : IWshShell
    {
    }
}

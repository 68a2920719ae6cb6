/*
 * An empty COM class declaration whose Guid is the class ID created by new WshShell().
 */
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
    public class WshShellClass
    {
    }
}

/*
 * Converts a long path to its 8.3 short form through Win32 GetShortPathName.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using taltaTro.Hurricane.InterOp.WinApi;

namespace taltaTro.Hurricane.IO
{
    public static class PathHelper
    {
        public static string Get8Point3Path(string longPath)
        {
            var shortPath = new StringBuilder(300);
            var result = Kernel32.GetShortPathName(longPath, shortPath, shortPath.Capacity);
            // A result of 0 means the call failed; the Win32 error code is put in the exception
            // message.
            if (result == 0)
            {
                throw new InvalidOperationException(string.Format("Can't convert path: {0}", Marshal.GetLastWin32Error()));
            }
            return shortPath.ToString();
        }
    }
}

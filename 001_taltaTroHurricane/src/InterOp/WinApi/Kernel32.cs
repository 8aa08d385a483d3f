/*
 * Declares kernel32.dll functions for reading and writing keys in INI-style profile files and for
 * getting the short form of a path.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace taltaTro.Hurricane.InterOp.WinApi
{
    /// <summary>
    /// Declarations of kernel32.dll functions.
    /// </summary>
    public static class Kernel32
    {
        [DllImport("kernel32.dll")]
        public static extern int GetPrivateProfileString(string section, string key, string def,
            StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32.dll")]
        public static extern bool WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// SetLastError lets callers read the Win32 error code of a failed call through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint GetShortPathName(string longPath, StringBuilder shortPath, int bufferSize);
    }
}

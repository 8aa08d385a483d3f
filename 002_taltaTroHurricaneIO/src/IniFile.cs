/*
 * Reads and writes string values in an INI file through the Win32 private profile functions, using
 * the path fixed at construction.
 */
using System;
using System.Text;

using taltaTro.Hurricane.InterOp.WinApi;

namespace taltaTro.Hurricane.IO
{
    public class IniFile
    {
        ///<summary>
        /// File Path
        ///</summary> 
        public String Path { get; private set; }

        public IniFile(String file)
        {
            // Whitespace-only names are rejected too, with ArgumentNullException.
            if (String.IsNullOrWhiteSpace(file))
                throw new ArgumentNullException("file");

            Path = file;
        }

        public void Write(String section, String key, String value)
        {
            Kernel32.WritePrivateProfileString(section, key, value, this.Path);
        }

        public String Read(String section, String key)
        {
            // Values longer than the 255-character buffer come back truncated. A missing key or
            // section yields the empty default.
            StringBuilder retVal = new StringBuilder(255);
            Kernel32.GetPrivateProfileString(section, key, String.Empty, retVal, 255, this.Path);
            return retVal.ToString();
        }
    }
}

using System;
using System.Text;

namespace taltaTro.Hurricane.Extensions
{
    /// <summary>
    /// Byte-to-text helpers; each one decodes with a single fixed encoding and adds no handling of
    /// its own.
    /// </summary>
    public static class ByteExtensions
    {

        public static string ToStringStream(this byte[] data)
        {
            // Encoding.Default is the machine's ANSI code page, so the same bytes can give
            // different text on different machines.
            return Encoding.Default.GetString(data);
        }
        public static string ToUTF8String(this byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }
        public static string ToAsciiString(this byte[] data)
        {
            return Encoding.ASCII.GetString(data);
        }
        public static string ToBeUnicodeString(this byte[] data)
        {
            return Encoding.BigEndianUnicode.GetString(data);
        }
        public static string ToUnicodeString(this byte[] data)
        {
            return Encoding.Unicode.GetString(data);
        }
        public static string ToUTF32String(this byte[] data)
        {
            return Encoding.UTF32.GetString(data);
        }
        public static string ToUTF7String(this byte[] data)
        {
            return Encoding.UTF7.GetString(data);
        }
        public static byte[] FromBase64(this byte[] data)
        {
            // The bytes are first read as ANSI text; Base64 characters are ASCII, so any ANSI code
            // page reads them the same way.
            return Convert.FromBase64String(data.ToStringStream());
        }
    }
}

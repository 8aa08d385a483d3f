/*
 * Extension methods that turn byte arrays into text, Base64-decoded bytes, GZip frames and SHA-256
 * checksums. FromBase64 reads its input through ToStringStream before parsing it. Compress and
 * Decompress are a round trip over the GZip format. The methods share no state, so they can be
 * called in any order.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace taltaTro.Hurricane.Extensions
{
    /// <summary>
    /// Byte-to-text helpers, each decoding with a single fixed encoding, and GZip and checksum
    /// helpers.
    /// </summary>
    public static class ByteExtensions
    {

        public static string ToStringStream(this byte[] data)
        {
            // The result depends on Encoding.Default, whose code page is set by the runtime and
            // system rather than by the data.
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
            // Input that is not valid Base64 text makes Convert throw FormatException.
            return Convert.FromBase64String(data.ToStringStream());
        }
        public static byte[] Compress(this byte[] data)
        {
            using (var output = new MemoryStream())
            {
                // The GZip stream has to be closed before the output holds the whole frame.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                // Disposing the GZip stream also closed output, but MemoryStream.ToArray still
                // returns the written bytes after a close.
                return output.ToArray();
            }
        }
        public static byte[] Decompress(this byte[] data)
        {
            using (var gzip = new GZipStream(data.ToStream(), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                // CopyTo reads until the GZip data ends, and input that is not in GZip format
                // throws InvalidDataException.
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }
        public static string GetChecksum(this byte[] data)
        {
            // Text, so two checksums compare by value with ==.
            using (var sha = SHA256.Create())
            {
                // BitConverter.ToString writes uppercase hex pairs joined by hyphens, so a 32-byte
                // SHA-256 hash becomes 64 hex digits plus 31 hyphens, which is 95 characters.
                return BitConverter.ToString(sha.ComputeHash(data));
            }
        }
    }
}

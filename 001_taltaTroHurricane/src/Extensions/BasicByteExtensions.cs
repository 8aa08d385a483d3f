/*
 * Byte-array helpers that convert between bytes, chars, strings, streams and Base64 text, and that
 * copy, resize, append, split and search arrays. The copying helpers build new arrays and leave
 * their input unchanged. Split and the private SeparateAndGetLast find separators through IsEqual,
 * while IndexOf runs its own search loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace taltaTro.Hurricane.Extensions
{
    public static class BasicByteExtensions
    {
        public static char[] ToChars(this byte[] data, Encoding encoding = null)
        {
            if (encoding == null)
            {
                // With no encoding the bytes are read as UTF-16 little-endian, the same default
                // that ToEncodedString and BasicCharExtensions.ToByte use.
                encoding = Encoding.Unicode;
            }

            return encoding.GetChars(data);
        }
        
        public static Stream ToStream(this byte[] data)
        {
            return new MemoryStream(data);
        } 

        public static byte[] ToBase64(this byte[] data, Encoding encoding = null)
        {
            // The Base64 text is turned into bytes by the string ToBytes extension with the same
            // encoding argument, so FromBase64 needs the matching encoding to read it back.
            return Convert.ToBase64String(data).ToBytes(encoding);
        }

        public static byte[] Resize(this byte[] data, int newSize)
        {
            // Null passes through as null. Growing pads with zeros and shrinking cuts the tail:
            // {1,2,3} resized to 5 gives {1,2,3,0,0}, and resized to 2 gives {1,2}.
            if (data == null)
            {
                return null;
            }

            var result = new byte[newSize];
            Array.Copy(data, result, Math.Min(data.Length, result.Length));

            return result;
        }

        public static string ToEncodedString(this byte[] data, Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.Unicode;
            }

            return encoding.GetString(data, 0, data.Length);
        }

        public static byte[] FromBase64(this byte[] data, Encoding encoding = null)
        {
            return Convert.FromBase64String(data.ToEncodedString(encoding));
        }

        public static byte[] ExtractBytes(this byte[] data, int start, int length)
        {
            var result = new byte[length];
            Array.Copy(data, start, result, 0, length);

            return result;
        }

        public static byte[] AppendBytes(this byte[] data, byte[] additionalBytes)
        {
            // Resize gives a zero-padded array of the combined length, and the extra bytes are
            // copied in after the old ones: {1,2} plus {3} gives {1,2,3}.
            var result = data.Resize(data.Length + additionalBytes.Length);
            Array.Copy(additionalBytes, 0, result, data.Length, additionalBytes.Length);

            return result;
        }

        public static byte[] AppendByte(this byte[] data, byte additionalByte)
        {
            return data.AppendBytes(new[] { additionalByte });
        }

        /// <summary>
        /// Returns the bytes after the first match of separator and throws when there is none:
        /// {1,0,2,3} with {0} gives {2,3}.
        /// </summary>
        private static byte[] SeparateAndGetLast(byte[] source, byte[] separator)
        {
            for (var i = 0; i < source.Length; i++)
            {
                if (IsEqual(source, separator, i))
                {
                    var start = i + separator.Length;
                    var result = new byte[source.Length - start];
                    Array.Copy(source, start, result, 0, result.Length);

                    return result;
                }
            }

            throw new Exception("not found");
        }

        public static byte[][] Split(this byte[] source, byte[] separator)
        {
            var result = new List<byte[]>();
            var prevPos = 0;

            for (var i = 0; i < source.Length; i++)
            {
                if (IsEqual(source, separator, i))
                {
                    var val = new byte[i - prevPos];
                    Array.Copy(source, prevPos, val, 0, val.Length);
                    result.Add(val);
                    prevPos = i + separator.Length;
                    // Moving i to the separator's last byte makes the loop resume right after it,
                    // so matches never overlap.
                    i += separator.Length - 1;
                }
            }

            // The rest after the last separator is always added, so a trailing separator yields an
            // empty last piece: {1,0,2,0} with {0} gives {1}, {2}, {}.
            var lastVal = new byte[source.Length - prevPos];
            Array.Copy(source, prevPos, lastVal, 0, lastVal.Length);
            result.Add(lastVal);

            return result.ToArray();
        }

        public static bool IsEqual(this IEnumerable<byte> data, IEnumerable<byte> separator, int index = 0)
        {
            var source = data.ToArray();
            // True when every separator byte equals data at index plus its offset; running past
            // the end counts as a mismatch, and an empty separator matches anywhere.
            return !separator.Where((t, i) => (index + i >= source.Length) || (source[index + i] != t)).Any();
        }

        public static int IndexOf(this byte[] data, byte[] match)
        {
            var len = match.Length;
            // end is the last start that leaves room for the whole match; a match longer than data
            // makes it negative, and -1 comes back. Example: {5,6,7} and {6,7} give end 1, fail at
            // 0 and match at 1.
            var end = data.Length - len;
            for (var i = 0; i <= end; i++)
            {
                int j;
                for (j = 0; j < len; j++)
                {
                    if (match[j] != data[i + j])
                    {
                        break;
                    }
                }

                if (j == len)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}

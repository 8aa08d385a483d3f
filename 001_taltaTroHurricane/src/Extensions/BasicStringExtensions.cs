using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace taltaTro.Hurricane.Extensions
{
    /// <summary>
    /// Extension Methods for string related functionality.
    /// </summary>
    public static class BasicStringExtensions
    {
        /// <summary>
        /// Converts a string into a <see cref="byte[]"/>.
        /// </summary>
        /// <param name="data">The string to convert into bytes.</param>
        /// <param name="encoding">The <see cref="Encoding"/> <b>[optional]</b>. The default is <see cref="Encoding.Unicode"/>.</param>
        /// <returns>A <see cref="byte[]"/> based on the string.</returns>
        public static byte[] ToBytes(this string data, Encoding encoding = null)
        {
            // A null encoding falls back to UTF-16 little-endian, so "ab" becomes four bytes;
            // FromBase64 and IsValidBase64 must decode with the same encoding.
            if (encoding == null)
                encoding = Encoding.Unicode;

            return encoding.GetBytes(data);
        }

        /// <summary>
        /// Converts the current string array to a separated string.
        /// </summary>
        /// <param name="thisString">The string array to convert to a separated string.</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The converted string</returns>
        public static string ToStringList(this string[] thisString, string separator)
        {
            // Null and empty entries are skipped, and the separator is appended after every kept
            // item, so { "a", "", "b" } with "," yields "a,b," with a trailing separator; an empty
            // array yields an empty string.
            return thisString
                .Where(s => !string.IsNullOrEmpty(s))
                .Aggregate(string.Empty, (current, s) => current + s + separator);
        }

        /// <summary>
        /// Converts a Base64 String into a regular <see cref="String"/>
        /// </summary>
        /// <param name="data">Base64 encoded string to convert</param>
        /// <param name="encoding">
        /// <see cref="Encoding"/> <b>[optional]</b>.
        /// The encoding in which the Base64 String should be in. The default is <see cref="Encoding.Unicode"/>
        /// </param>
        /// <returns>Converted string based on from Base64</returns>
        public static string FromBase64(this string data, Encoding encoding = null)
        {
            // Throws FormatException when the input is not valid Base64 text.
            return Convert.FromBase64String(data).ToEncodedString(encoding);
        }

        /// <summary>
        /// Converts a normal <see cref="String"/> into a Base64 encoded <see cref="string"/>.
        /// </summary>
        /// <param name="data">Normal <see cref="String"/> to encode as Base64</param>
        /// <param name="encoding"><see cref="Encoding"/> <b>[optional]</b>. The encoding in which the string should be in. The default is <see cref="Encoding.Unicode"/></param>
        /// <returns>Converted Base64 <see cref="string"/></returns>
        public static string ToBase64(this string data, Encoding encoding = null)
        {
            // With the default encoding every character costs two bytes before encoding, so "ab"
            // (4 bytes) becomes the 8-character string "YQBiAA==".
            return Convert.ToBase64String(data.ToBytes(encoding));
        }

        /// <summary>
        /// Checks if a <see cref="string"/> is a valid Base 64 encoded <see cref="string"/>.
        /// </summary>
        /// <param name="data">The <see cref="string"/> to check.</param>
        /// <param name="encoding"><see cref="Encoding"/> <b>[optional]</b>. The encoding of the Base64 <see cref="string"/>.</param>
        /// <returns>True, if the <see cref="string"/> is a valid Base64 <see cref="string"/>, otherwise false.</returns>
        public static bool IsValidBase64(this string data, Encoding encoding = null)
        {
            // Any exception counts as invalid, including a null input and a decoding failure in
            // the chosen encoding.
            try
            {
                Convert.FromBase64String(data).ToEncodedString(encoding);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if a <see cref="string"/> value is Base 64 encoded <see cref="string"/>.
        /// </summary>
        /// <param name="data">The <see cref="string"/> to check.</param>
        /// <returns>True, if the <see cref="string"/> is Base64 <see cref="string"/>, otherwise false.</returns>
        public static bool IsBase64(this string data)
        {
            //
            // This is based on http://stackoverflow.com/a/8571649
            //
            try
            {
                // If no Exception was thrown => valid base 64 string
                // but the string must end with '='.
                if (!data.IsValidBase64())
                    return false;

                // Only padded input passes: a Base64 string whose byte length is a multiple of
                // three has no '=' and is reported false even though it decodes.
                return data.EndsWith("=");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether the string contains only numeric values and should ergo
        /// be able to be parsed to integers, longs, etc.
        /// </summary>
        /// <param name="data">The string.</param>
        /// <returns>True, if contains only numeric values, otherwise false.</returns>
        public static bool IsNumeric(this string data)
        {
            //
            // This is based on http://stackoverflow.com/a/6229601
            //
            try
            {
                // Only values that fit a long pass, so a 20-digit number returns false; the
                // current culture applies, so leading sign and surrounding whitespace are
                // accepted.
                return long.TryParse(data, out _);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Extracts a substring between a first encounter string and a second encounter string.
        /// </summary>
        /// <param name="thisString">The outer string from which a match should be found.</param>
        /// <param name="firstEncounterMatch">The first encounter match.</param>
        /// <param name="secondEncounterMatch">The second encounter match.</param>
        /// <param name="count">
        /// The number of characters to examine <b>[optional]</b>.
        /// </param>
        /// <returns>The matched string.</returns>
        public static string Extract(
            this string thisString,
            string firstEncounterMatch,
            string secondEncounterMatch,
            int count = 0)
        {
            // A null or empty source returns empty before the markers are touched, so null markers
            // only throw for non-empty input.
            if (string.IsNullOrEmpty(thisString))
                return string.Empty;

            var length = thisString.Length;
            var firstEncounterMatchLength = firstEncounterMatch.Length;
            var secondEncounterMatchLength = secondEncounterMatch.Length;

            // The search for the first marker starts at count, which must be within the string or
            // IndexOf throws.
            var startIndex = thisString.IndexOf(firstEncounterMatch, count);

            // A blank or whitespace-only first marker means "from the start"; its length is still
            // added, so a marker of one space skips the first character.
            if (string.IsNullOrEmpty(firstEncounterMatch.Trim()))
                startIndex = 0;

            if (startIndex < 0)
                return string.Empty;

            // valid index
            var endIndex = thisString.IndexOf(secondEncounterMatch, startIndex + firstEncounterMatchLength);

            // An empty second marker extracts up to the end of the string.
            if (secondEncounterMatchLength == 0)
                endIndex = length;

            // A missing second marker gives endIndex -1, making the length negative; this and an
            // empty match both return empty instead of throwing.
            if (startIndex + firstEncounterMatchLength < 0 ||
                length < (endIndex - (startIndex + firstEncounterMatchLength)) ||
                (endIndex - (startIndex + firstEncounterMatchLength)) < 1)
                return string.Empty;

            return thisString.Substring(startIndex + firstEncounterMatchLength,
                endIndex - (startIndex + firstEncounterMatchLength));
        }

        /// <summary>
        /// Extracts the string from the end of the string to a match.
        /// </summary>
        /// <param name="data">The string to examine.</param>
        /// <param name="firstEncounterMatch">The first encounter string to match against.</param>
        /// <returns>The matched string.</returns>
        public static string ExtractFromRight(this string data, string firstEncounterMatch)
        {
            // A marker longer than the input can never match.
            if (firstEncounterMatch.Length > data.Length)
                return string.Empty;

            // Scans leftwards from the end; c is the number of characters after the candidate
            // match, so "a.b.c" with "." returns "c", the text after the last occurrence.
            for (var c = 0; c < data.Length; c++)
            {
                // Right returns empty once c plus the marker length exceeds the input length, so
                // the final iterations never match.
                if (data.Right(firstEncounterMatch.Length + c).Left(firstEncounterMatch.Length) ==
                    firstEncounterMatch)
                    return data.Right(c);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a number of characters from the left of the <see cref="string"/>.
        /// </summary>
        /// <param name="data">The <see cref="string"/> to examine.</param>
        /// <param name="index">The number of characters to get.</param>
        /// <returns>The number of characters from the left of the <see cref="string"/>.</returns>
        public static string Left(this string data, int index)
        {
            // Asking for more characters than exist returns empty rather than the whole string; a
            // negative count still throws.
            if (index > data.Length)
                return string.Empty;

            return data.Substring(0, index);
        }

        /// <summary>
        /// Returns a number of characters from the right of the <see cref="string"/>.
        /// </summary>
        /// <param name="data">The <see cref="string"/> to examine.</param>
        /// <param name="index">The number of characters to get.</param>
        /// <returns>The number of characters from the right of the <see cref="string"/>.</returns>
        public static string Right(this string data, int index)
        {
            // Asking for more characters than exist returns empty rather than the whole string.
            if (index > data.Length)
                return string.Empty;

            return data.Substring(data.Length - index, index);
        }

        /// <summary>
        /// Re-encodes a <see cref="string"/> to a specified encoding from a specific one.<br />
        /// More info: http://stackoverflow.com/a/6163444
        /// </summary>
        /// <param name="text">The <see cref="string"/> to re-encode.</param>
        /// <param name="fromEncoding">From <see cref="Encoding"/>. The original encoding.</param>
        /// <param name="toEncoding">To <see cref="Encoding"/>. The target encoding.</param>
        /// <returns>The re-encoded <see cref="string"/></returns>
        public static string ReEncode(this string text, Encoding fromEncoding, Encoding toEncoding)
        {
            // Characters the source encoding cannot represent are replaced during GetBytes, so the
            // round trip can lose data.
            var buffer = fromEncoding.GetBytes(text);
            var bytes = Encoding.Convert(fromEncoding, toEncoding, buffer);

            return toEncoding.GetString(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Takes a <see cref="string"/> value and parses it to a specific type, 
        /// based on the <see cref="Type"/> of the generic parameter.
        /// </summary>
        /// <typeparam name="T">The target type</typeparam>
        /// <param name="data">A string value to parse.</param>
        /// <param name="formatProvider">
        /// <see cref="IFormatProvider"/><b>[optional]</b>. Sometimes called culture information.
        /// </param>
        /// <param name="parameters">
        /// Any optional parameters, such as styleInfo or formType.
        /// For example, .ParseTo&lt;DateTime&gt;(formType : "dd.MM.yyyy");
        /// </param>
        /// <returns>
        /// A new instance of the specified type, filled with the converted value.
        /// </returns>
        /// <exception cref="System.NullReferenceException">Occurs if a null value was given</exception>
        /// <exception cref="System.InvalidOperationException">Occurs if an unsupported type was given</exception>
        /// <exception cref="System.FormatException">Occurs if <c>data</c> does not contain a valid value</exception>
        /// <exception cref="System.OverflowException"></exception>
        public static T ParseTo<T>(this string data, IFormatProvider formatProvider = null, params object[] parameters)
        {
            return ValueParser.Parse<T>(data, formatProvider, parameters);
        }

        /// <summary>
        /// Takes a <see cref="string" /> value and parses it to a specific type, 
        /// based on the <see cref="System.Type" /> specified as a parameter.
        /// </summary>
        /// <param name="data">A string value to parse.</param>
        /// <param name="targetType">The type to convert the value to.</param>
        /// <param name="cultureInfo">
        /// <see cref="IFormatProvider" /><b>[optional]</b>. Sometimes called culture information.
        /// </param>
        /// <param name="parameters">
        /// Any optional parameters, such as styleInfo or formType.
        /// For example, .ParseTo&lt;DateTime&gt;(formType : "dd.MM.yyyy");
        /// </param>
        /// <returns>
        /// A new instance of type T, filled with the converted value
        /// </returns>
        /// <exception cref="System.NullReferenceException">Occurs if a null value was given</exception>
        /// <exception cref="System.InvalidOperationException">Occurs if an unsupported type was given</exception>
        /// <exception cref="System.FormatException">Occurs if <c>data</c> does not contain a valid value</exception>
        /// <exception cref="System.OverflowException"></exception>
        public static object ParseTo(
            this string data,
            Type targetType,
            IFormatProvider cultureInfo = null,
            params object[] parameters)
        {
            return ValueParser.Parse(data, targetType, cultureInfo, parameters);
        }

        /// <summary>
        /// Takes a <see cref="string"/> value and parses it to a specific type
        /// using the current number format information.
        /// </summary>
        /// <typeparam name="T">The target type</typeparam>
        /// <param name="data">A string value to parse.</param>
        /// <returns>
        /// A new instance of the specified type, filled with the converted value.
        /// </returns>
        public static T ParseTo<T>(this string data)
        {
            // An empty parameter array is passed explicitly so no format options are applied.
            return ValueParser.Parse<T>(data, NumberFormatInfo.CurrentInfo, new object[0]);
        }

        /// <summary>
        /// Takes a <see cref="string"/> value and parses it to the specified type
        /// using the current number format information.
        /// </summary>
        /// <param name="data">A string value to parse.</param>
        /// <param name="targetType">The type to convert the value to.</param>
        /// <returns>
        /// A new instance of the specified type, filled with the converted value.
        /// </returns>
        public static object ParseTo(this string data, Type targetType)
        {
            return ValueParser.Parse(data, targetType, NumberFormatInfo.CurrentInfo, new object[0]);
        }

        /// <summary>
        /// Takes a <see cref="String"/> value and parses it to a specific type ignoring any exceptions and
        /// defaulting the value to <c>null</c> or its default if possible.
        /// </summary>
        /// <typeparam name="T">The target type</typeparam>
        /// <param name="data">A string value to parse.</param>
        /// <param name="formatProvider">
        /// <see cref="IFormatProvider"/><b>[optional]</b>. Sometimes called culture information.
        /// </param>
        /// <returns>A new instance of the specified type, filled with the converted value.</returns>
        public static T TryParseTo<T>(this string data, IFormatProvider formatProvider = null)
        {
            // A null provider is passed through unchanged, unlike the overload without one, which
            // uses the current number format.
            return ValueParser.TryParse<T>(data, formatProvider);
        }

        /// <summary>
        /// Takes a <see cref="string"/> value and parses it to a specific type ignoring any exceptions and
        /// defaulting the value to <c>null</c> or its default if possible.
        /// </summary>
        /// <param name="data">A string value to parse.</param>
        /// <param name="targetType">The target type</param>
        /// <param name="formatProvider">
        /// <see cref="IFormatProvider" /><b>[optional]</b>. Sometimes called culture information.
        /// </param>
        /// <param name="parameters">
        /// Any optional parameters; they are not used.
        /// </param>
        /// <returns>
        /// A new instance of the specified type, filled with the converted value.
        /// </returns>
        public static object TryParseTo(
            this string data,
            Type targetType,
            IFormatProvider formatProvider = null,
            params object[] parameters)
        {
            // The parameters are not forwarded to the parser.
            return ValueParser.TryParse(data, targetType, formatProvider);
        }

        /// <summary>
        /// Takes a <see cref="string"/> value and parses it to a specific type ignoring any exceptions and
        /// defaulting the value to <c>null</c> or its default if possible, using the current number format information.
        /// </summary>
        /// <typeparam name="T">The target type</typeparam>
        /// <param name="data">A string value to parse.</param>
        /// <returns>A new instance of the specified type, filled with the converted value.</returns>
        public static T TryParseTo<T>(this string data)
        {
            return ValueParser.TryParse<T>(data, NumberFormatInfo.CurrentInfo);
        }

        /// <summary>
        /// Takes a <see cref="string"/> value and parses it to a specific type ignoring any exceptions and
        /// defaulting the value to <c>null</c> or its default if possible, using the current number format information.
        /// </summary>
        /// <param name="data">A string value to parse.</param>
        /// <param name="targetType">The target type</param>
        /// <returns>A new instance of the specified type, filled with the converted value.</returns>
        public static object TryParseTo(this string data, Type targetType)
        {
            return ValueParser.TryParse(data, targetType, NumberFormatInfo.CurrentInfo);
        }

        /// <summary>
        /// Determines whether the specified <see cref="string"/> is [ascii].
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="string"/> is [ascii]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAscii(this string s)
        {
            // Code points 0 through 127 count as ASCII; an empty string returns true.
            return s.ToCharArray().All(c => c <= 127);
        }

        /// <summary>
        /// Matches the whole string against a pattern where '*' is any run of characters and '?' is
        /// exactly one; all other characters are literal.
        /// </summary>
        public static bool IsWildcardMatch(this string s, string wildcard, bool ignoreCasing = true)
        {
            // Escaping first makes regex metacharacters in the pattern literal, after which only
            // the escaped '*' and '?' are turned back into wildcards; anchors force a full match,
            // so "a*" matches "abc" but not "xabc".
            var pattern = '^' + Regex.Escape(wildcard)
                .Replace(@"\*", ".*")
                .Replace(@"\?", ".") + '$';

            return ignoreCasing ? 
                new Regex(pattern, RegexOptions.IgnoreCase).IsMatch(s) :
                new Regex(pattern).IsMatch(s);
        }
    }
}

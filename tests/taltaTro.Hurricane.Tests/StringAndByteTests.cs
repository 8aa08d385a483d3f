/*
 * Pins down edge-case results of the string, byte and list extension methods through independent
 * xUnit facts that share no state and can run in any order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using taltaTro.Hurricane.Extensions;
using Xunit;

namespace taltaTro.Hurricane.Tests
{
    public class StringAndByteTests
    {
        [Fact]
        public void Base64()
        {
            Assert.Equal("YQBiAA==", "ab".ToBase64());
            Assert.Equal("ab", "YQBiAA==".FromBase64());
            // An explicit encoding on both sides gives a round trip; decoding with another
            // encoding than the one used for encoding would not.
            Assert.Equal("abc", "abc".ToBase64(Encoding.UTF8).FromBase64(Encoding.UTF8));
            Assert.True("YQBiAA==".IsBase64());
            // decodes, but has no padding
            Assert.False("YWJj".IsBase64());
            // IsValidBase64 is looser than IsBase64: the same unpadded string passes here.
            Assert.True("YWJj".IsValidBase64(Encoding.UTF8));
            Assert.False("not base64!".IsValidBase64());
        }

        [Fact]
        public void ExtractLeftAndRight()
        {
            Assert.Equal("b", "<a>b</a>".Extract("<a>", "</a>"));
            // A missing closing marker gives an empty string, while an empty closing marker on the
            // next line returns everything after the opening one.
            Assert.Equal(string.Empty, "<a>b".Extract("<a>", "</a>"));
            Assert.Equal("b</a>", "<a>b</a>".Extract("<a>", ""));
            // ExtractFromRight returns the text after the last separator, so "a.b.c" yields "c";
            // with no separator found the result is empty.
            Assert.Equal("c", "a.b.c".ExtractFromRight("."));
            Assert.Equal(string.Empty, "abc".ExtractFromRight("x"));
            Assert.Equal("he", "hello".Left(2));
            Assert.Equal("llo", "hello".Right(3));
            // Asking for more characters than exist gives an empty string, not the whole text.
            Assert.Equal(string.Empty, "hi".Left(3));
            Assert.Equal(string.Empty, "hi".Right(3));
        }

        [Fact]
        public void Classification()
        {
            Assert.True("abc".IsWildcardMatch("a*"));
            // The pattern is anchored at the start, so "a*" fails on "xabc".
            Assert.False("xabc".IsWildcardMatch("a*"));
            // Matching ignores case by default and ? stands for any one character, even a dot;
            // passing false makes it case-sensitive.
            Assert.True("a.c".IsWildcardMatch("A?C"));
            Assert.False("a.c".IsWildcardMatch("A?C", false));
            // A dot in the pattern is literal and does not match "+".
            Assert.False("a+c".IsWildcardMatch("a.c"));
            Assert.True("-123".IsNumeric());
            Assert.False("12a".IsNumeric());
            // Twenty-one digits are rejected although every character is a digit.
            Assert.False("123456789012345678901".IsNumeric());
            Assert.True("abc".IsAscii());
            Assert.False("é".IsAscii());
        }

        [Fact]
        public void ReEncodeAndStringList()
        {
            Assert.Equal("abc", "abc".ReEncode(Encoding.UTF8, Encoding.Unicode));
            // A character ASCII cannot hold comes back as a question mark.
            Assert.Equal("a?", "aé".ReEncode(Encoding.ASCII, Encoding.UTF8));
            // Empty and null entries are dropped and the separator follows every kept item,
            // including the last: four inputs give "a,b,".
            Assert.Equal("a,b,", new[] { "a", "", null, "b" }.ToStringList(","));
        }

        [Fact]
        public void ByteSearchAndSplit()
        {
            var parts = new byte[] { 1, 0, 0, 2 }.Split(new byte[] { 0 });
            // Two adjacent separators produce an empty part between them.
            Assert.Equal(new[] { new byte[] { 1 }, new byte[0], new byte[] { 2 } }, parts);
            Assert.Equal(2, new byte[] { 1, 2, 3, 4 }.IndexOf(new byte[] { 3, 4 }));
            Assert.Equal(-1, new byte[] { 1, 2 }.IndexOf(new byte[] { 2, 3 }));
            // IsEqual compares the second array with the first from the given offset; on the next
            // line only { 2 } remains at offset 1, so it fails.
            Assert.True(new byte[] { 1, 2, 3 }.IsEqual(new byte[] { 2, 3 }, 1));
            Assert.False(new byte[] { 1, 2 }.IsEqual(new byte[] { 2, 3 }, 1));
        }

        [Fact]
        public void ByteBuilding()
        {
            var data = new byte[] { 1, 2 };

            Assert.Equal(new byte[] { 1, 2, 3, 4 }, data.AppendBytes(new byte[] { 3, 4 }));
            Assert.Equal(new byte[] { 1, 2, 0 }, data.Resize(3));
            Assert.Equal(new byte[] { 1 }, data.Resize(1));
            // AppendBytes and Resize return new arrays and leave the source as it was.
            Assert.Equal(new byte[] { 1, 2 }, data);
            Assert.Equal(new byte[] { 2, 3 }, new byte[] { 1, 2, 3, 4 }.ExtractBytes(1, 2));
        }

        [Fact]
        public void ByteConversions()
        {
            var data = new byte[] { 0, 1, 254, 255 };

            Assert.Equal(data, data.ToBase64(Encoding.UTF8).FromBase64(Encoding.UTF8));
            Assert.Equal(data, data.ToBase64().FromBase64(Encoding.Unicode));
            Assert.Equal("hi".ToCharArray(), Encoding.Unicode.GetBytes("hi").ToChars());
            Assert.Equal(Encoding.UTF8.GetBytes("hé"), "hé".ToCharArray().ToByte(Encoding.UTF8));

            using (var stream = new BufferedStream(new MemoryStream(data)))
            {
                Assert.Equal(data, stream.ToBytes());
                stream.Position = 2;
                // ToBytes returns the whole stream even with Position at 2, so it reads from the
                // start.
                Assert.Equal(data, stream.ToBytes());
            }
        }

        [Fact]
        public void ListSplitAndDuplicates()
        {
            var items = Enumerable.Range(0, 600).ToList();

            // The default slice size is 254: 600 items split as 254 + 254 + 92.
            Assert.Equal(new[] { 254, 254, 92 }, items.Split().Select(slice => slice.Count));
            Assert.Equal(new[] { 2, 3 }, items.Split(2)[1]);
            Assert.Equal(new[] { "a", "c" }, new List<string> { "a", "b", "a", "c", "c" }.FindDuplicates(x => x));
        }
    }
}

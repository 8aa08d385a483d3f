/*
 * Tests ValueParser, the ParseTo extensions and CultureContext. Parsing honors a given culture,
 * blank input gives null, and TryParse falls back to the default of the target type. Culture
 * changes are undone after the delegate runs, even when it throws.
 */
using System;
using System.Globalization;
using taltaTro.Hurricane.Extensions;
using Xunit;

namespace taltaTro.Hurricane.Tests
{
    public class ParsingTests
    {
        private static readonly CultureInfo German = new CultureInfo("de-DE");

        [Fact]
        public void ParsesIntDoubleAndNullable()
        {
            Assert.Equal(42, ValueParser.Parse<int>("42"));
            // German culture uses a comma as the decimal separator, so "1,5" parses to 1.5.
            Assert.Equal(1.5, ValueParser.Parse<double>("1,5", German));
            Assert.Equal(7, ValueParser.Parse<int?>("7"));
            Assert.Equal(12, "12".ParseTo<int>());
            Assert.Equal(2.25, "2.25".ParseTo(typeof(double), CultureInfo.InvariantCulture));
        }

        [Fact]
        public void BlankInputGivesNull()
        {
            Assert.Null(ValueParser.Parse(" ", typeof(int)));
            Assert.Null(ValueParser.Parse<int?>(""));
            Assert.Null(ValueParser.TryParse(null, typeof(double)));
        }

        [Fact]
        public void TryParseOfBadInputGivesDefault()
        {
            Assert.Equal(0, ValueParser.TryParse<int>("abc"));
            // "1.5" is not an integer, so TryParseTo<int> gives 0 instead of throwing. For int?
            // the fallback is null.
            Assert.Equal(0, "1.5".TryParseTo<int>(CultureInfo.InvariantCulture));
            Assert.Equal(1.5, "1.5".TryParseTo<double>(CultureInfo.InvariantCulture));
            Assert.Equal(3, "3".TryParseTo<int>());
            Assert.Null(ValueParser.TryParse<int?>("abc"));
            Assert.False("maybe".TryParseTo<bool>());
        }

        [Fact]
        public void CultureContextRunsUnderTargetAndRestores()
        {
            var before = CultureInfo.CurrentCulture;
            var uiBefore = CultureInfo.CurrentUICulture;
            // The delegate reads the UI culture, which shows that Execute sets CurrentUICulture to
            // the target as well as CurrentCulture.
            var name = CultureContext.Execute(() => CultureInfo.CurrentUICulture.Name, German);

            Assert.Equal("de-DE", name);
            Assert.Equal(before, CultureInfo.CurrentCulture);

            Assert.Throws<InvalidOperationException>(() => CultureContext.Execute(() => throw new InvalidOperationException(), German));
            Assert.Equal(before, CultureInfo.CurrentCulture);
            Assert.Equal(uiBefore, CultureInfo.CurrentUICulture);
        }
    }
}

/*
 * Tests IniFile reading and writing keys in a temporary file, and PathHelper converting existing
 * and missing paths to their 8.3 short form.
 */
using System;
using System.IO;
using taltaTro.Hurricane.IO;
using Xunit;

namespace taltaTro.Hurricane.Tests
{
    public class IniAndPathTests
    {
        [Fact]
        public void WriteThenReadKeysInTwoSections()
        {
            using (var folder = new TempFolder())
            {
                var ini = new IniFile(Path.Combine(folder.Path, "settings.ini"));

                ini.Write("Main", "Name", "first");
                ini.Write("Other", "Name", "second");
                // Section and key names match regardless of case, so this write overwrites
                // Main/Name. A key that is missing reads back as an empty string.
                ini.Write("main", "name", "replaced");
                ini.Write("Main", "Size", "3");

                Assert.Equal("replaced", ini.Read("Main", "Name"));
                Assert.Equal("3", ini.Read("MAIN", "size"));
                Assert.Equal("second", ini.Read("Other", "Name"));
                Assert.Equal(string.Empty, ini.Read("Other", "Missing"));
                Assert.Throws<ArgumentNullException>(() => new IniFile(""));
            }
        }

        [Fact]
        public void ShortPathOfExistingAndMissingPaths()
        {
            using (var folder = new TempFolder())
            {
                var file = folder.Write("a long file name.txt", "x");

                Assert.Equal("x", File.ReadAllText(PathHelper.Get8Point3Path(file)));
                var error = Assert.Throws<InvalidOperationException>(() => PathHelper.Get8Point3Path(file + ".missing"));
                // For a missing file, the error message ends with the Win32 error code, here 2,
                // the code for a file that cannot be found.
                Assert.EndsWith(": 2", error.Message);
            }
        }
    }
}

/*
 * Checks how LogFileParser reacts to changes of its file: growth raises OnChange with only the
 * appended bytes and their text, while cutting the file shorter raises nothing. Each fact has the
 * handler set a ManualResetEventSlim, waits on it with a timeout, and sets IsEnabled to false
 * before the TempFolder deletes the directory.
 */
using System.IO;
using System.Text;
using System.Threading;
using taltaTro.Hurricane.IO.Parser;
using Xunit;

namespace taltaTro.Hurricane.Tests
{
    public class TailTests
    {
        [Fact]
        public void OnChangeGivesOnlyTheAppendedBytes()
        {
            using (var folder = new TempFolder())
            {
                var file = folder.Write("app.log", "first line\n");
                var parser = new LogFileParser(file);
                var changed = new ManualResetEventSlim();
                byte[] buffer = null;
                string text = null;
                // The handler stores both arguments before setting the event, so the asserts after
                // the wait read filled values.
                parser.OnChange += (bytes, appended) =>
                {
                    buffer = bytes;
                    text = appended;
                    changed.Set();
                };

                var appendedBytes = new byte[] { 0x63, 0x61, 0x66, 0xE9, 0x20, 0x80 };
                using (var stream = new FileStream(file, FileMode.Append))
                {
                    stream.Write(appendedBytes, 0, appendedBytes.Length);
                }

                // Wait returns false after 10 seconds, so a missing event fails the test instead
                // of hanging it.
                Assert.True(changed.Wait(10000));
                Assert.Equal(appendedBytes, buffer);
                Assert.Equal("café €", text);
                parser.IsEnabled = false;
            }
        }

        [Fact]
        public void ShrinkingFileRaisesNothing()
        {
            using (var folder = new TempFolder())
            {
                var file = folder.Write("app.log", "a long first line\n");
                var parser = new LogFileParser(file);
                var changed = new ManualResetEventSlim();
                parser.OnChange += (bytes, text) => changed.Set();

                // Cut in one step: a rewrite would empty the file first, and the watcher could
                // then see it grow.
                using (var stream = new FileStream(file, FileMode.Open))
                {
                    stream.SetLength(5);
                }

                // Three seconds without a signal counts as no event.
                Assert.False(changed.Wait(3000));
                parser.IsEnabled = false;
            }
        }
    }
}

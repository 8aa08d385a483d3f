/*
 * Tests the hash verifier service. CreateHashData records a hash for each file of a folder, and
 * FindDifferences compares the folder's current files against that record, optionally skipping
 * excluded subfolders. The service resolves as a singleton, so a progress handler is detached once
 * hashing is done.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using taltaTro.Hurricane.IO.Hashing;
using Xunit;

namespace taltaTro.Hurricane.Tests
{
    public class HashingTests
    {
        [Fact]
        public void FindDifferencesReportsEachKindOfChange()
        {
            var service = IoC.Get<IHashVerifierService>();
            Assert.Same(service, IoC.Get<IHashVerifierService>());

            using (var folder = new TempFolder())
            {
                folder.Write("Removed.txt", "a");
                folder.Write("changed.txt", "b");
                folder.Write("sub/same.txt", "c");
                var progress = 0;
                void OnProgress(object sender, ProgessEventArgs e) => progress++;
                service.OnProgress += OnProgress;
                // Three files are hashed and one progress event is raised per file, which is what
                // the count of 3 checks. FindDifferences runs after the handler is detached, so it
                // adds nothing to the count.
                var hashData = service.CreateHashData(folder.Path);
                service.OnProgress -= OnProgress;

                File.Delete(Path.Combine(folder.Path, "Removed.txt"));
                folder.Write("added.txt", "d");
                folder.Write("changed.txt", "B");

                // Separators are normalized to '/' so the expected keys match on any platform.
                var differences = service.FindDifferences(folder.Path, hashData)
                    .ToDictionary(x => x.File.Replace('\\', '/'), x => x.Type);

                Assert.Equal(3, progress);
                // Names come back rooted with a separator and in lower case; for example,
                // Removed.txt is reported as /removed.txt.
                Assert.Equal(
                    new Dictionary<string, FileModificationType>
                    {
                        // the hash data is the reference: a file missing now has to be added
                        { "/removed.txt", FileModificationType.Add },
                        { "/added.txt", FileModificationType.Deleted },
                        { "/changed.txt", FileModificationType.Modified },
                        { "/sub/same.txt", FileModificationType.Equal }
                    },
                    differences);
            }
        }

        [Fact]
        public void ExclusionsLeaveFilesOut()
        {
            var service = IoC.Get<IHashVerifierService>();
            using (var folder = new TempFolder())
            {
                folder.Write("keep.txt", "a");
                folder.Write("cache/skip.txt", "b");
                // An exclusion names a folder relative to the root. Files under cache are neither
                // hashed nor compared, so cache/new.txt, written after hashing, is not reported as
                // Deleted.
                var exclusions = new List<string> { "cache" };

                var hashData = service.CreateHashData(folder.Path, exclusions);
                folder.Write("cache/new.txt", "c");

                Assert.Equal(new[] { "/keep.txt" }, hashData.Select(x => x.File));
                var difference = Assert.Single(service.FindDifferences(folder.Path, hashData, exclusions));
                Assert.Equal(FileModificationType.Equal, difference.Type);
            }
        }
    }
}

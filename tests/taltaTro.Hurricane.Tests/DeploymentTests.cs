/*
 * Tests the package deployment flow end to end in temporary folders. PackageBuilder compares a
 * base tree with a modified tree and writes a package. PackageReader and PackageWriter round-trip
 * the package's header and tasks, and the applicator from IoC replays the tasks on a target
 * folder. Each test gets a fresh fixture in which base and target start identical. Modified
 * differs from them by one new file, one removed file, two changed files, one equal file and a
 * .log file. Dispose removes the whole folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using taltaTro.Hurricane.IO.Deployment;
using taltaTro.Hurricane.IO.Deployment.EventArgs;
using Xunit;

namespace taltaTro.Hurricane.Tests
{
    public class DeploymentTests : IDisposable
    {
        /// <summary>
        /// xUnit constructs this class anew for each test, so every test works in its own temporary
        /// folder.
        /// </summary>
        private readonly TempFolder _folder = new TempFolder();
        private readonly string _basePath;
        private readonly string _modifiedPath;
        private readonly string _targetPath;
        private readonly string _packageFile;

        public DeploymentTests()
        {
            _basePath = Path.Combine(_folder.Path, "base");
            _modifiedPath = Path.Combine(_folder.Path, "modified");
            _targetPath = Path.Combine(_folder.Path, "target");
            _packageFile = Path.Combine(_folder.Path, "patch.pkg");

            // Target starts as a copy of base. Applying the base-to-modified package should
            // therefore turn it into the modified tree.
            foreach (var root in new[] { "base", "target" })
            {
                _folder.Write($"{root}/only-base.txt", "gone");
                _folder.Write($"{root}/changed.txt", "old");
                _folder.Write($"{root}/equal.txt", "same");
                _folder.Write($"{root}/sub/nested.txt", "old nested");
                _folder.Write($"{root}/ignored.log", "base log");
            }

            _folder.Write("modified/only-modified.txt", "new");
            _folder.Write("modified/changed.txt", "new content");
            _folder.Write("modified/equal.txt", "same");
            _folder.Write("modified/sub/nested.txt", "new nested");
            _folder.Write("modified/ignored.log", "modified log");
        }

        public void Dispose() => _folder.Dispose();

        private List<FileAction> Build()
        {
            // ConcurrentBag keeps no order, so the collected actions are sorted ordinally by file
            // name before the tests compare them.
            var actions = new ConcurrentBag<FileAction>();
            var builder = new PackageBuilder();
            builder.OnFileAction += (sender, e) => actions.Add(e.Action);
            var container = new PackageContainer
            {
                Header = { Title = "Patch", Description = "Base to modified", Version = new Version(1, 2, 3, 4) }
            };

            // ".log" is passed as the excluded extension, so ignored.log yields neither an action
            // nor a task.
            builder.Build(_basePath, _modifiedPath, _packageFile, ".log", container);

            return actions.OrderBy(x => x.FileName, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// Converts a slash-separated relative name into the rooted form the package uses. For
        /// example, "sub/nested.txt" becomes "/sub/nested.txt" on Unix and "\sub\nested.txt" on
        /// Windows.
        /// </summary>
        private static string Name(string relativeName) => Path.DirectorySeparatorChar + relativeName.Replace('/', Path.DirectorySeparatorChar);

        [Fact]
        public void BuildRaisesAnActionForEachFileAndWritesThePackage()
        {
            var actions = Build();

            // Each file found in either tree raises one action, including equal.txt with the state
            // Equal. The excluded .log file raises none.
            Assert.Equal(
                new[]
                {
                    (Name("changed.txt"), FileState.Modified), (Name("equal.txt"), FileState.Equal),
                    (Name("only-base.txt"), FileState.Deleted), (Name("only-modified.txt"), FileState.New),
                    (Name("sub/nested.txt"), FileState.Modified)
                },
                actions.Select(x => (x.FileName, x.State)));
            Assert.True(new FileInfo(_packageFile).Length > 0);
        }

        [Fact]
        public void ReaderGivesHeaderAndOneTaskPerChange()
        {
            Build();

            var container = new PackageReader(_packageFile).PackageContainer;

            Assert.Equal("Patch", container.Header.Title);
            Assert.Equal("Base to modified", container.Header.Description);
            Assert.Equal(new Version(1, 2, 3, 4), container.Header.Version);
            // Only changed files become tasks. Modified and new files become Create, the removed
            // file becomes Delete, and equal.txt becomes nothing, which gives four tasks.
            Assert.Equal(
                new[]
                {
                    (Name("changed.txt"), PackageTaskOperation.Create),
                    (Name("only-base.txt"), PackageTaskOperation.Delete),
                    (Name("only-modified.txt"), PackageTaskOperation.Create),
                    (Name("sub/nested.txt"), PackageTaskOperation.Create)
                },
                container.Tasks.Select(x => (x.FileName, x.Operation)).OrderBy(x => x.FileName, StringComparer.Ordinal));

            // A package rewritten with a shorter header and no tasks must read back its own
            // two-part version.
            new PackageWriter(_packageFile).Write(new PackageContainer { Header = { Title = "Short", Version = new Version(2, 1) } });
            Assert.Equal(new Version(2, 1), new PackageReader(_packageFile).PackageContainer.Header.Version);
        }

        [Fact]
        public void ReaderKeepsTasksBeforeACutAndRejectsABadHeaderLength()
        {
            Build();
            var bytes = File.ReadAllBytes(_packageFile);
            // Cutting the last 10 bytes damages the final task. The reader still yields the three
            // complete tasks before it instead of throwing.
            File.WriteAllBytes(_packageFile, bytes.Take(bytes.Length - 10).ToArray());

            Assert.Equal(3, new PackageReader(_packageFile).TaskCount);

            // The header claims 100 bytes but only 20 bytes follow the 8-byte length, so the
            // constructor throws InvalidDataException.
            File.WriteAllBytes(_packageFile, BitConverter.GetBytes(100L).Concat(new byte[20]).ToArray());
            Assert.Throws<InvalidDataException>(() => new PackageReader(_packageFile));
        }

        [Fact]
        public void ApplyMakesTheTargetEqualToTheModifiedTree()
        {
            Build();
            var applicator = IoC.Get<IPackageApplicator>();
            PackageHeaderEventArgs header = null;
            var applied = new List<long>();
            applicator.OnPackageHeaderParsed += (sender, e) => header = e;
            applicator.OnPackageTaskAction += (sender, e) => applied.Add(e.CurrentTask);

            var result = applicator.Apply(_targetPath, _packageFile);

            Assert.Equal("Patch", result.Title);
            Assert.Equal(4, header.TaskCount);
            // Task progress is reported with zero-based indexes, in task order.
            Assert.Equal(new long[] { 0, 1, 2, 3 }, applied);
            Assert.False(_folder.Exists("target/only-base.txt"));
            Assert.Equal("new", _folder.Read("target/only-modified.txt"));
            Assert.Equal("new content", _folder.Read("target/changed.txt"));
            Assert.Equal("new nested", _folder.Read("target/sub/nested.txt"));
            Assert.Equal("same", _folder.Read("target/equal.txt"));
            // The .log file was excluded from the package, so the target keeps its base content.
            Assert.Equal("base log", _folder.Read("target/ignored.log"));
            // The applicator resolves as multi-instance: each Get returns a new object, so
            // handlers attached in one test do not reach another.
            Assert.NotSame(applicator, IoC.Get<IPackageApplicator>());
        }

        private void WritePackage(params PackageTask[] tasks)
        {
            var container = new PackageContainer { Header = { Title = "Tasks", Version = new Version(1, 0, 0, 0) } };
            container.Tasks.AddRange(tasks);
            new PackageWriter(_packageFile).Write(container);
        }

        [Fact]
        public void PackageWrittenOverALongerPackageReadsBackOnlyItsOwnTasks()
        {
            WritePackage(
                new PackageTask { FileName = "/old1.txt", Operation = PackageTaskOperation.Delete },
                new PackageTask { FileName = "/old2.txt", Operation = PackageTaskOperation.Delete });

            // A one-task package is written over the longer two-task file. It must read back only
            // its own task; a leftover old task would fail the assertion.
            WritePackage(new PackageTask { FileName = "/new1.txt", Operation = PackageTaskOperation.Delete });

            Assert.Equal(new[] { "/new1.txt" }, new PackageReader(_packageFile).PackageContainer.Tasks.Select(x => x.FileName));
        }

        [Fact]
        public void TaskLeavingTheTargetRaisesErrorAndThrowsUnlessDontThrow()
        {
            // "/../escaped.txt" resolves to a path outside the target folder. It comes first so
            // the test can check that the throw stops the run before inside.txt is written.
            WritePackage(
                new PackageTask { FileName = "/../escaped.txt", Operation = PackageTaskOperation.Create, Data = new byte[] { 1 } },
                new PackageTask { FileName = "/inside.txt", Operation = PackageTaskOperation.Create, Data = new byte[] { 2 } });
            var applicator = IoC.Get<IPackageApplicator>();
            PackageTaskActionErrorEventArgs error = null;
            applicator.OnPackageTaskActionError += (sender, e) => error = e;

            // With no handler setting DontThrow, the error event is raised and the
            // UnauthorizedAccessException then propagates, so the remaining tasks are skipped.
            Assert.Throws<UnauthorizedAccessException>(() => applicator.Apply(_targetPath, _packageFile));
            Assert.Equal("/../escaped.txt", error.Task.FileName);
            Assert.IsType<UnauthorizedAccessException>(error.Exception);
            Assert.False(_folder.Exists("target/inside.txt"));

            // Multicast handlers run in the order they were added, so this one sets DontThrow
            // after the recorder has run. The escaping task is then skipped and the run goes on to
            // inside.txt.
            applicator.OnPackageTaskActionError += (sender, e) => e.DontThrow = true;
            applicator.Apply(_targetPath, _packageFile);

            Assert.False(_folder.Exists("escaped.txt"));
            Assert.Equal(new byte[] { 2 }, File.ReadAllBytes(Path.Combine(_targetPath, "inside.txt")));
        }

        [Fact]
        public void ExecuteTaskRunsItsFileWithArgumentsInItsWorkingPath()
        {
            // The script writes its working directory and its second argument into the file named
            // by its first argument. The test therefore depends on a Unix-like host with sh and
            // chmod.
            var script = _folder.Write("target/run.sh", "#!/bin/sh\nprintf '%s\\n%s\\n' \"$(pwd)\" \"$2\" > \"$1\"\n");
            Process.Start("chmod", $"+x \"{script}\"").WaitForExit();
            var output = Path.Combine(_folder.Path, "output.txt");
            // The output path is quoted in Arguments so that a space in it stays part of one
            // argument. %MYPATH% is expected to expand to the folder of the assembly holding
            // PackageApplicator, as the assertion below checks.
            WritePackage(new PackageTask
            {
                FileName = "/run.sh",
                Arguments = $"\"{output}\" hello",
                WorkingPath = "%MYPATH%",
                Operation = PackageTaskOperation.Execute
            });

            IoC.Get<IPackageApplicator>().Apply(_targetPath, _packageFile);

            var expectedPath = Path.GetDirectoryName(typeof(PackageApplicator).Assembly.Location);
            Assert.Equal(new[] { expectedPath, "hello" }, File.ReadAllLines(output));
        }

        [Fact]
        public void PatchExampleLeavesTheTargetEqualToTheModifiedTree()
        {
            var example = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PatchExample.exe");

            // ExecuteAssembly runs the example in this AppDomain and returns its Main's exit code.
            // That code is 0 when no file differs and 2 when the argument count is wrong.
            Assert.Equal(0, AppDomain.CurrentDomain.ExecuteAssembly(example, new[] { _basePath, _modifiedPath, _targetPath }));
            Assert.False(_folder.Exists("target/only-base.txt"));
            Assert.Equal("new nested", _folder.Read("target/sub/nested.txt"));
            // PatchExample builds with no exclusion, unlike this class's Build, so ignored.log is
            // also patched to the modified content.
            Assert.Equal("modified log", _folder.Read("target/ignored.log"));
            Assert.Equal(2, AppDomain.CurrentDomain.ExecuteAssembly(example, new[] { _basePath }));
        }
    }
}

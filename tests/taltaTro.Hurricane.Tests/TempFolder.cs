/*
 * Gives each test its own empty folder under the temp path, named from a fresh GUID, with helpers
 * that write, read and check files by a name relative to it; Dispose deletes the folder with all
 * its contents.
 */
using System;
using System.IO;

namespace taltaTro.Hurricane.Tests
{
    /// <summary>
    /// A new folder under the temp path, deleted on Dispose.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hurricane-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string Write(string relativeName, string content)
        {
            var file = System.IO.Path.Combine(Path, relativeName);
            // Creating the parent first lets relativeName contain subfolders.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, content);

            return file;
        }

        public string Read(string relativeName) => File.ReadAllText(System.IO.Path.Combine(Path, relativeName));

        public bool Exists(string relativeName) => File.Exists(System.IO.Path.Combine(Path, relativeName));

        public void Dispose() => Directory.Delete(Path, true);
    }
}

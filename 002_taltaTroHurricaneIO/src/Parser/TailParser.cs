/*
 * Follows a growing file and reports only the bytes appended to it. A FileSystemWatcher on the
 * file's folder calls the change handler, which reads from the last reported offset to the current
 * end. It raises OnChange with the raw bytes and their code page 1252 text, on the watcher's
 * thread. Watching starts in the constructor and stops on Dispose.
 */
using System;
using System.IO;
using System.Text;

using taltaTro.Hurricane.Extensions;

namespace taltaTro.Hurricane.IO.Parser
{

    public class TailParser : IDisposable
    {

        public delegate void Change(byte[] buffer, string text);
        public event Change OnChange;

        private readonly string _fileName;

        private FileSystemWatcher _fileSystemWatcher;
        /// <summary>
        /// Byte offset up to which the file has already been reported.
        /// </summary>
        private long _lastPosition;

        /// <summary>
        /// Turning this off pauses events but keeps _lastPosition. The next change after
        /// re-enabling reports everything appended in between.
        /// </summary>
        public bool IsEnabled
        {
            get => _fileSystemWatcher.EnableRaisingEvents;
            set => _fileSystemWatcher.EnableRaisingEvents = value;
        }

        public TailParser(string fileName)
        {
            this._fileName = fileName;
            this.Initialize();
        }

        private void Initialize()
        {
            string folderPath = Path.GetDirectoryName(Path.GetFullPath(this._fileName));

            if (folderPath != null) this._fileSystemWatcher = new FileSystemWatcher(folderPath);

            // Starting at the current size means existing content is never reported; a missing
            // file starts at 0.
            this._lastPosition = this.GetFileSize();

            this._fileSystemWatcher.Changed += this.FileSystemWatcherChanged;
            this._fileSystemWatcher.EnableRaisingEvents = true;
        }

        private void FileSystemWatcherChanged(object sender, FileSystemEventArgs e)
        {
            // The watcher covers the whole folder, so changes to other files are dropped by a name
            // comparison that ignores case.
            if (e.Name.ToLower() != Path.GetFileName(this._fileName)?.ToLower())
                return;

            using (FileStream fs = new FileStream(this._fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // If the file shrank or didn't grow, the offset moves to the new length without
                // reporting. After truncation from 500 to 100 bytes, reading resumes at 100.
                if (fs.Length <= this._lastPosition)
                {
                    this._lastPosition = fs.Length;
                    return;
                }

                // For a length of 1200 and a last position of 1000, a 200-byte buffer is read
                // starting at offset 1000.
                byte[] buffer = new byte[fs.Length - this._lastPosition];

                fs.Position = this._lastPosition;
                fs.Read(buffer, 0, buffer.Length);

                // Bytes appended since the buffer was sized are left for the next change.
                this._lastPosition = fs.Position;

                this.OnChange?.Invoke(buffer, buffer.ToEncodedString(Encoding.GetEncoding(1252)));
            }
        }

        private long GetFileSize()
        {
            if (!File.Exists(this._fileName))
                return 0;

            using (FileStream fs = new FileStream(this._fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return fs.Length;
        }

        /// <summary>Stops watching the file and releases the watcher.</summary>
        public void Dispose()
        {
            this._fileSystemWatcher.Dispose();
        }

    }

}

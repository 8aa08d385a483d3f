using System;
using System.IO;
using System.Text;

namespace taltaTro.Hurricane.IO.Deployment
{
  /// <summary>
  ///   Base class to apply a software package to an
  ///   operating system.
  /// </summary>
  public abstract class PackageProcessorBase : IDisposable
  {
    /// <summary>
    ///   Lock object to avoid concurrency issues while
    ///   reading/writing a file with multiple threads.
    /// </summary>
    protected readonly object PadLock = new object();

    protected PackageProcessorBase(string packageFilePath)
    {
      PackageFilePath = packageFilePath;
    }

    /// <summary>
    ///   The software package file which should be processed.
    /// </summary>
    public string PackageFilePath { get; private set; }

    /// <summary>
    ///   Locking reads the package file for user defined length,
    ///   as from given stream position.
    /// </summary>
    /// <param name="startIndex">The position in the stream from which we start reading.</param>
    /// <param name="length">The length to read.</param>
    /// <returns>The bytes read from the file structure.</returns>
    protected byte[] ReadFileChunk(long startIndex, long length)
    {
      // The overload needs a ref argument; callers of this form have no use for the end position,
      // so it goes into a throwaway local.
      var dummy = 0L;

      return ReadFileChunk(startIndex, length, ref dummy);
    }

    /// <summary>
    ///   Locking reads the package file for user defined length,
    ///   as from given stream position.
    /// </summary>
    /// <param name="startIndex">The position in the stream from which we start reading.</param>
    /// <param name="length">The length to read.</param>
    /// <param name="readerPosition">
    ///   The new stream position after reading. This could be of
    ///   special interest if you do not want to read a defined length
    ///   but rather read from one marker (stream position) to another marker.
    /// </param>
    /// <returns></returns>
    protected byte[] ReadFileChunk(long startIndex, long length, ref long readerPosition)
    {
      // Each call opens and closes its own file handle, so the lock only serializes callers
      // sharing this instance and its PadLock.
      lock (PadLock)
      {
        using (var file = File.OpenRead(PackageFilePath))
        {
          var bytes = new byte[length];
          file.Position = startIndex;
          // The return value of Read is ignored, so if the file ends early the tail of the array
          // stays zero-filled while still being returned at full length.
          file.Read(bytes, 0, bytes.Length);
          // The position after the read is what ReadTasks uses as the start of a task's data
          // block, right after its header.
          readerPosition = file.Position;
          file.Flush();

          return bytes;
        }
      }
    }

    /// <summary>
    ///   Locking writes a chunk of data to  the package at defined position.
    /// </summary>
    /// <param name="startIndex">The position in the file at which we will start writing.</param>
    /// <param name="data">The data to write.</param>
    /// <returns>The new (current) stream position.</returns>
    protected long WriteFileChunk(long startIndex, byte[] data)
    {
      lock (PadLock)
      {
        // File.OpenWrite neither truncates nor appends, so writing at startIndex overwrites in
        // place and any old bytes past the written range remain in the file.
        using (var stream = File.OpenWrite(PackageFilePath))
        {
          stream.Position = startIndex;
          stream.Write(data, 0, data.Length);
          var currentStreamPosition = stream.Position;
          stream.Flush();

          return currentStreamPosition;
        }
      }
    }

    /// <summary>
    ///   Returns the string size of the given string by the amount of bytes used by
    ///   <see cref="Encoding.Unicode" />.
    /// </summary>
    /// <param name="text">The text from where we try to get the length.</param>
    /// <returns>The length in bytes of the string when encoded as <see cref="Encoding.Unicode" />.</returns>
    protected static int GetStringLength(string text)
    {
      // Null, empty and whitespace-only text all count as 0 bytes, so the stored length field is 0
      // and no characters are mapped for the string.
      if (string.IsNullOrWhiteSpace(text)) return 0;

      // UTF-16 uses 2 bytes per char, so "abc" gives 6.
      return Encoding.Unicode.GetBytes(text).Length;
    }

    /// <summary>
    ///   De-allocates memory helds.
    /// </summary>
    public void Dispose()
    {
      PackageFilePath = null;
    }
  }
}

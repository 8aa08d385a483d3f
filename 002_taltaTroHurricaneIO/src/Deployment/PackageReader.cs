using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using taltaTro.Hurricane.Extensions;
using taltaTro.Hurricane.InterOp.Marshalling;
using taltaTro.Hurricane.IO.Deployment.Filestructure;
using taltaTro.Hurricane.IO.Deployment.Marshalling;

namespace taltaTro.Hurricane.IO.Deployment
{
  /// <summary>
  ///   Reads the binary format of <see cref="PackageContainer" /> data.
  /// </summary>
  public class PackageReader : PackageProcessorBase
  {
    private List<PackageTableOfContentItem> _tableOfContent;

    public PackageReader(string packageFilePath) : base(packageFilePath)
    {
      // The file size bounds every length read from the package, so it must be known before Read
      // runs.
      FileSize = new FileInfo(PackageFilePath).Length;
      Read();
    }

    /// <summary>
    ///   The container of a distribution package, containing
    ///   <see cref="PackageContainerHeader" /> and <see cref="PackageTask" />
    ///   data.
    /// </summary>
    public PackageContainer PackageContainer { get; private set; }

    /// <summary>
    ///   The packages size on disk.
    /// </summary>
    protected long FileSize { get; private set; }

    /// <summary>
    ///   Total amount of tasks within the package container.
    /// </summary>
    public long TaskCount { get; set; }

    /// <summary>
    ///   Reads the container header and its <see cref="PackageTask" />
    ///   tasks.
    /// </summary>
    private void Read()
    {
      PackageContainer = new PackageContainer();
      var readerPostion = ReadContainerHeader(PackageContainer);
      _tableOfContent = ReadTasks(PackageContainer, readerPostion);

      TaskCount = _tableOfContent.LongCount();
    }

    /// <summary>
    ///   Writes the given <see cref="PackageTask.Data" /> as file to disk if
    ///   any and if the task is of relevant type.
    /// </summary>
    /// <param name="packageTask">The task containing binary data to be written to disk.</param>
    /// <param name="fileName">The name of the file to be written.</param>
    public void WriteToFile(PackageTask packageTask, string fileName)
    {
      // Tasks are matched by reference, so only PackageTask instances taken from this reader's
      // PackageContainer find an entry.
      var item = _tableOfContent.Where(x => x.Task == packageTask).FirstOrDefault();
      // No data block means no file is written at all, not even an empty one.
      if (item.Size == 0)
        return;

      var directory = Path.GetDirectoryName(fileName);
      //-- make sure path is available
      if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
        Directory.CreateDirectory(directory);

      if (item.IsCompressed)
      {
        DecompressFileStream(fileName, item);
      }
      else
      {
        WriteFileStream(fileName, item);
      }
    }

    /// <summary>
    /// The whole compressed block is read into memory at once; only blocks up to
    /// CompressionSizeLimit are compressed by the writer.
    /// </summary>
    private void DecompressFileStream(string fileName, PackageTableOfContentItem tocItem)
    {
      var bytes = ReadFileChunk(tocItem.StartPosition, tocItem.Size);
      var decompressed = ByteExtensions.Decompress(bytes);
      File.WriteAllBytes(fileName, decompressed);
    }

    private void WriteFileStream(string fileName, PackageTableOfContentItem tocItem)
    {
      lock (PadLock)
      {
        long readSize = 0;
        using (var inputStream = File.Open(PackageFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
          inputStream.Position = tocItem.StartPosition;
          // FileMode.CreateNew throws if the target already exists, so callers must remove an
          // existing file first.
          using (var outputStream = File.Open(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.Read))
          {
            // Copies in 1024-byte chunks; a 2500-byte entry gives two full chunks and a final
            // 452-byte chunk that ends the method.
            while (inputStream.Position < tocItem.StartPosition + tocItem.Size)
            {
              var left = tocItem.Size - readSize;
              if (left < 1024) //-- end of file stream
              {
                var bi = new byte[left];
                inputStream.Read(bi, 0, bi.Length);
                outputStream.Write(bi, 0, bi.Length);
                outputStream.Flush();

                return;
              }

              var b = new byte[1024];
              inputStream.Read(b, 0, b.Length);
              outputStream.Write(b, 0, b.Length);
              outputStream.Flush();

              readSize += 1024;
            }
          }
        }
      }
    }

    private List<PackageTableOfContentItem> ReadTasks(PackageContainer packageContainer, long readerPosition)
    {
      var tableOfContent = new List<PackageTableOfContentItem>();
      while (readerPosition < FileSize)
      {
        var dataPosition = 0L;
        // Every task record starts with its own Size as a long, read first to know how many bytes
        // the header spans.
        var length = BitConverter.ToInt64(ReadFileChunk(readerPosition, sizeof(long), ref dataPosition), 0);
        // A length shorter than the length field itself, or one running past the end of the file,
        // stops the scan and keeps the tasks read so far instead of throwing.
        if (length < sizeof(long) || FileSize - readerPosition < length) break;

        // The map skips the data block on unmarshal, so only the header part is decoded here;
        // dataPosition now points at the first data byte.
        var packageTaskHeader =
          Marshaller.GetInstance<PackageTaskHeaderMarshallDtoMap, PackageTaskHeaderMarshallDto>(
            ReadFileChunk(readerPosition, length, ref dataPosition), 0);

        // A negative data length or one larger than the bytes left in the file also ends the scan.
        if (packageTaskHeader.DataLength < 0 || FileSize - dataPosition < packageTaskHeader.DataLength) break;

        var task = new PackageTask
        {
          Arguments = packageTaskHeader.Arguments,
          FileName = packageTaskHeader.FileName,
          Hash = packageTaskHeader.Hash,
          Operation = (PackageTaskOperation) packageTaskHeader.Operation,
          WorkingPath = packageTaskHeader.WorkingPath
        };

        PackageTableOfContentItem tocItem = new PackageTableOfContentItem
        {
          Task = task,
          StartPosition = dataPosition,
          Size = packageTaskHeader.DataLength,
          IsCompressed = packageTaskHeader.IsCompressed
        };

        packageContainer.Tasks.Add(task);
        tableOfContent.Add(tocItem);

        // The next record starts right after this task's data block.
        readerPosition = dataPosition + packageTaskHeader.DataLength;
      }

      return tableOfContent;
    }

    private long ReadContainerHeader(PackageContainer packageContainer)
    {
      // The container header opens with its own total length as a long at offset 0.
      var length = BitConverter.ToInt64(ReadFileChunk(0, sizeof(long)), 0);
      // Unlike a bad task record, a bad container header length fails the whole read.
      if (length < 0 || length > FileSize)
        throw new InvalidDataException("The package container header length is invalid.");

      var marshallDto =
        Marshaller.GetInstance<PackageContainerHeaderMarshallDtoMap, PackageContainerHeaderMarshallDto>(
          ReadFileChunk(0, length), 0);

      packageContainer.Header.Description = marshallDto.Description;
      packageContainer.Header.Title = marshallDto.Title;
      // A version written without build or revision parts holds -1 for them.
      packageContainer.Header.Version =
        marshallDto.BuildVersion < 0
          ? new Version(marshallDto.MajorVersion, marshallDto.MinorVersion)
          : marshallDto.RevisionVersion < 0
            ? new Version(marshallDto.MajorVersion, marshallDto.MinorVersion, marshallDto.BuildVersion)
            : new Version(
              marshallDto.MajorVersion,
              marshallDto.MinorVersion,
              marshallDto.BuildVersion,
              marshallDto.RevisionVersion);

      // The header length doubles as the file offset of the first task record.
      return length;
    }
  }
}

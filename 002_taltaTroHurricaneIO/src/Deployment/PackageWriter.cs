/*
 * Serialises a package container to its binary file. The container header goes at offset zero, and
 * each task record follows right after the previous one. Write must run the header step first,
 * because it recreates the file empty and returns the position where the first task starts. Each
 * task's data is compressed unless it is over the size limit.
 */
using System;
using System.IO;
using taltaTro.Hurricane.Extensions;
using taltaTro.Hurricane.InterOp.Marshalling;
using taltaTro.Hurricane.IO.Deployment.Marshalling;

namespace taltaTro.Hurricane.IO.Deployment
{
  /// <summary>
  ///   Writes the <see cref="PackageContainer" /> binary distribution format.
  /// </summary>
  public class PackageWriter : PackageProcessorBase
  {
    /// <summary>
    /// 52428800 bytes is 50 × 1024 × 1024; payloads up to and including this size are compressed.
    /// </summary>
    private const int CompressionSizeLimit = 52428800; //-- 50 MB

    public PackageWriter(string packageFilePath) : base(packageFilePath)
    {
    }

    public void Write(PackageContainer packageContainer)
    {
      var writerPosition = WriteContainerHeader(packageContainer);
      WriteTasks(packageContainer, writerPosition);
    }

    private void WriteTasks(PackageContainer packageContainer, long writerPosition)
    {
      // Each write returns the stream position after its record, which becomes the next record's
      // start.
      foreach (var packageTask in packageContainer.Tasks)
        writerPosition = WriteTaskHeader(packageTask, writerPosition);
    }

    private long WriteTaskHeader(PackageTask packageTask, long writerPosition)
    {
      var taskHeader = new PackageTaskHeaderMarshallDto();
      taskHeader.Arguments = packageTask.Arguments;
      taskHeader.ArgumentsLength = GetStringLength(taskHeader.Arguments);
      taskHeader.FileName = packageTask.FileName;
      taskHeader.FileNameLength = GetStringLength(taskHeader.FileName);
      taskHeader.Hash = packageTask.Hash;
      taskHeader.HashLength = GetStringLength(taskHeader.Hash);
      taskHeader.Operation = (int) packageTask.Operation;
      taskHeader.WorkingPath = packageTask.WorkingPath;
      taskHeader.WorkingPathLength = GetStringLength(taskHeader.WorkingPath);

      if (packageTask.Data != null)
      {
        // Example: a 60 MB payload is over the limit and is stored raw with IsCompressed false.
        if (packageTask.Data.Length <= CompressionSizeLimit)
        {
          taskHeader.IsCompressed = true;
          taskHeader.Data = packageTask.Data.Compress();
        }
        else
        {
          taskHeader.IsCompressed = false;
          taskHeader.Data = packageTask.Data;
        }
        if (taskHeader.Data != null)
          taskHeader.DataLength = taskHeader.Data.Length;
      }
      else
      {
        // A task without data gets a zero-length block, so the reader records Size 0 and
        // WriteToFile skips it.
        taskHeader.DataLength = 0;
        taskHeader.Data = new byte[0];
      }

      // The record is marshalled once to measure it; subtracting DataLength leaves the header-only
      // length stored in Size.
      var length = Marshaller.GetData<PackageTaskHeaderMarshallDtoMap, PackageTaskHeaderMarshallDto>(taskHeader).Length;
      taskHeader.Size = length - taskHeader.DataLength;

      var data = Marshaller.GetData<PackageTaskHeaderMarshallDtoMap, PackageTaskHeaderMarshallDto>(taskHeader);

      return WriteFileChunk(writerPosition, data);
    }

    private long WriteContainerHeader(PackageContainer packageContainer)
    {
      var containerHeader = new PackageContainerHeaderMarshallDto
      {
        BuildVersion = packageContainer.Header.Version.Build,
        Description = packageContainer.Header.Description
      };
      containerHeader.DescriptionLength = GetStringLength(containerHeader.Description);
      containerHeader.MajorVersion = packageContainer.Header.Version.Major;
      containerHeader.MinorVersion = packageContainer.Header.Version.Minor;
      // System.Version reports -1 for an unset build or revision; the reader turns -1 back into a
      // shorter version.
      containerHeader.RevisionVersion = packageContainer.Header.Version.Revision;
      containerHeader.Title = packageContainer.Header.Title;
      containerHeader.TitleLength = GetStringLength(containerHeader.Title);
      containerHeader.Size = Marshaller.GetData<PackageContainerHeaderMarshallDtoMap, PackageContainerHeaderMarshallDto>(containerHeader).Length;

      var data = Marshaller.GetData<PackageContainerHeaderMarshallDtoMap, PackageContainerHeaderMarshallDto>(containerHeader);

      // The chunks are written in place, so the file is emptied before the header goes to offset 0:
      // nothing of an earlier, longer package stays past the new one's end.
      File.Create(PackageFilePath).Dispose();
      // The returned position is the end of the header, where the first task record starts.
      return WriteFileChunk(0, data);
    }
  }
}

/*
 * Defines the binary form of one task record: a DTO with the header length, length-prefixed UTF-16
 * file name, arguments, working path and hash, a compression flag, the operation as an integer,
 * and the data length and bytes, plus a map that lays these out in that order.
 */
using System.Text;
using taltaTro.Hurricane.InterOp.Marshalling;

namespace taltaTro.Hurricane.IO.Deployment.Marshalling
{
  /// <summary>
  ///   The marshalling container of the <see cref="PackageTaskOperation" /> header data.
  /// </summary>
  public class PackageTaskHeaderMarshallDto
  {
    /// <summary>
    /// Header length without the data bytes; the reader reads these first eight bytes to know how
    /// much to decode.
    /// </summary>
    public long Size { get; set; }
    public int FileNameLength { get; set; }
    public string FileName { get; set; }
    public int ArgumentsLength { get; set; }
    public string Arguments { get; set; }
    public int WorkingPathLength { get; set; }
    public string WorkingPath { get; set; }
    public int HashLength { get; set; }
    public string Hash { get; set; }
    public bool IsCompressed { get; set; }
    /// <summary>
    /// Holds a PackageTaskOperation value cast to int.
    /// </summary>
    public int Operation { get; set; }
    public long DataLength { get; set; }
    public byte[] Data { get; set; }
  }

  /// <summary>
  ///   Marshals <see cref="PackageTaskHeaderMarshallDto" /> into binary.
  /// </summary>
  public class PackageTaskHeaderMarshallDtoMap : MarshalMap<PackageTaskHeaderMarshallDto>
  {
    public override long Configure(PackageTaskHeaderMarshallDto instance, int length, long startIndex,
      MarshallingOperation direction)
    {
      Encoding(System.Text.Encoding.Unicode);

      var offset = startIndex;
      offset += Map(x => x.Size, offset);
      offset += Map(x => x.FileNameLength, offset);
      offset += Map(x => x.FileName, offset, instance.FileNameLength);
      offset += Map(x => x.ArgumentsLength, offset);
      offset += Map(x => x.Arguments, offset, instance.ArgumentsLength);
      offset += Map(x => x.WorkingPathLength, offset);
      offset += Map(x => x.WorkingPath, offset, instance.WorkingPathLength);
      offset += Map(x => x.HashLength, offset);
      offset += Map(x => x.Hash, offset, instance.HashLength);
      offset += Map(x => x.IsCompressed, offset);
      offset += Map(x => x.Operation, offset);
      offset += Map(x => x.DataLength, offset);

      // When reading, the data bytes are not decoded; the offset only moves past DataLength, so
      // the returned end still covers the whole record.
      if (direction == MarshallingOperation.Marshall)
        offset += Map(x => x.Data, offset, instance.DataLength);
      else
        offset += instance.DataLength;

      return offset;
    }
  }
}

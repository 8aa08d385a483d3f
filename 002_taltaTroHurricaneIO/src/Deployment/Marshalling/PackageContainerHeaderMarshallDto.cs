/*
 * Defines the binary form of the package container header: a DTO with the total size, four version
 * parts, length-prefixed title and description, and a content length, plus a map that lays these
 * fields out in that order from a start offset, encoding strings as UTF-16.
 */
using System.Text;
using taltaTro.Hurricane.InterOp.Marshalling;

namespace taltaTro.Hurricane.IO.Deployment.Marshalling
{
  /// <summary>
  ///   The marshalling container of the package header data.
  /// </summary>
  public class PackageContainerHeaderMarshallDto
  {
    /// <summary>
    /// Total header length in bytes; the reader reads these first eight bytes to know how much to
    /// decode.
    /// </summary>
    public long Size { get; set; }
    public int MajorVersion { get; set; }
    public int MinorVersion { get; set; }
    public int BuildVersion { get; set; }
    public int RevisionVersion { get; set; }
    public int TitleLength { get; set; }
    public string Title { get; set; }
    public int DescriptionLength { get; set; }
    public string Description { get; set; }
    public long ContentLength { get; set; }
  }

  /// <summary>
  ///   Marshals <see cref="PackageContainerHeaderMarshallDto" /> into binary.
  /// </summary>
  public class PackageContainerHeaderMarshallDtoMap : MarshalMap<PackageContainerHeaderMarshallDto>
  {
    public override long Configure(PackageContainerHeaderMarshallDto instance, int length, long startIndex,
      MarshallingOperation operation)
    {
      Encoding(System.Text.Encoding.Unicode);

      var offset = startIndex;
      offset += Map(x => x.Size, offset);

      offset += Map(x => x.MajorVersion, offset);
      offset += Map(x => x.MinorVersion, offset);
      offset += Map(x => x.BuildVersion, offset);
      offset += Map(x => x.RevisionVersion, offset);
      offset += Map(x => x.TitleLength, offset);
      // The title takes TitleLength bytes, which is its UTF-16 byte count, not its character
      // count.
      offset += Map(x => x.Title, offset, instance.TitleLength);
      offset += Map(x => x.DescriptionLength, offset);
      offset += Map(x => x.Description, offset, instance.DescriptionLength);
      offset += Map(x => x.ContentLength, offset);

      // The returned offset is the end of the header.
      return offset;
    }
  }
}

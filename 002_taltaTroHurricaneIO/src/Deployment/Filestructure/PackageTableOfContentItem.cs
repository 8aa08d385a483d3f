namespace taltaTro.Hurricane.IO.Deployment.Filestructure
{
  /// <summary>
  ///   A single entry within the table of content of a distribution file, which
  ///   represents the file entry start position and size.
  /// </summary>
  public class PackageTableOfContentItem
  {
    /// <summary>
    ///   The task which contains details about how to apply the attached file.
    /// </summary>
    public PackageTask Task { get; set; }

    /// <summary>
    ///   The size of the file entry in the distribution file.
    /// </summary>
    public long Size { get; set; }

    /// <summary>
    ///   The start position in the distribution file.
    /// </summary>
    public long StartPosition { get; set; }

    /// <summary>
    ///   Describes if the file within the distribution is compressed.
    /// </summary>
    public bool IsCompressed { get; set; }
  }
}

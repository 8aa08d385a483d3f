namespace taltaTro.Hurricane.IO.Deployment
{
  /// <summary>
  ///   An atomic unit within a package.
  /// </summary>
  public class PackageTask
  {
    /// <summary>
    ///   The name of the file.
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    ///   The arguments to use, provided that the
    ///   package task operation is <see cref="PackageTaskOperation.Execute" />.
    /// </summary>
    public string Arguments { get; set; }

    /// <summary>
    ///   The working path in which to execute a <see cref="FileName" />,
    ///   provided that the package task operation is <see cref="PackageTaskOperation.Execute" />.
    /// </summary>
    public string WorkingPath { get; set; }

    /// <summary>
    ///   The source data hash value to compare with an existing target
    ///   data hash value.
    /// </summary>
    public string Hash { get; set; }

    /// <summary>
    ///   What TO DO with the given <see cref="FileName" />.
    /// </summary>
    public PackageTaskOperation Operation { get; set; }

    /// <summary>
    ///   The file in bytes, that just might need to be written to disk according
    ///   to <see cref="Operation" />.
    /// </summary>
    public byte[] Data { get; set; }
  }
}

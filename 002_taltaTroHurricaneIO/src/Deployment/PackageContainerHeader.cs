using System;

namespace taltaTro.Hurricane.IO.Deployment
{
  /// <summary>
  ///   The binary distribution header. Contains information about the package.
  /// </summary>
  public class PackageContainerHeader
  {
    /// <summary>
    ///   The software version of the distributed package.
    /// </summary>
    public Version Version { get; set; }

    /// <summary>
    ///   The software title.
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    ///   The software description.
    /// </summary>
    public string Description { get; set; }
  }
}

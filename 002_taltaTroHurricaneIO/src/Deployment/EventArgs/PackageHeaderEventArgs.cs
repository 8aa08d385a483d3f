using System;

namespace taltaTro.Hurricane.IO.Deployment.EventArgs
{
  /// <summary>
  ///   A <see cref="EventArgs" /> class containing information about a software
  ///   distribution package header.
  /// </summary>
  public class PackageHeaderEventArgs : System.EventArgs
  {
    /// <summary>
    ///   The binary package header.
    /// </summary>
    public PackageContainerHeader Header { get; set; }

    /// <summary>
    ///   The amount of tasks in the software package.
    /// </summary>
    public long TaskCount { get; set; }
  }
}

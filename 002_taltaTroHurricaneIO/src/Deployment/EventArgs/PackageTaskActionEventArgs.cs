using System;

namespace taltaTro.Hurricane.IO.Deployment.EventArgs
{
  /// <summary>
  ///   A <see cref="EventArgs" /> class containing information about
  ///   software distribution package task action.
  /// </summary>
  public class PackageTaskActionEventArgs : System.EventArgs
  {
    /// <summary>
    ///   The current task being executed within the binary package.
    /// </summary>
    public long CurrentTask { get; set; }

    /// <summary>
    ///   The total amount of tasks within the software binary
    ///   package.
    /// </summary>
    public long TotalTasks { get; set; }

    /// <summary>
    ///   The current <see cref="PackageTask" /> being executed.
    /// </summary>
    public PackageTask Task { get; set; }
  }
}

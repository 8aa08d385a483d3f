using System;

namespace taltaTro.Hurricane.IO.Deployment.EventArgs
{
  /// <summary>
  ///   A <see cref="EventArgs" /> class containing information about
  ///   software distribution package error during package task action.
  /// </summary>
  public class PackageTaskActionErrorEventArgs : PackageTaskActionEventArgs
  {
    /// <summary>
    ///   Defines if a <see cref="Exception" /> in any occurs should be thrown.
    /// </summary>
    public bool DontThrow { get; set; }

    /// <summary>
    ///   The <see cref="Exception" /> which might have occurred.
    /// </summary>
    public Exception Exception { get; set; }
  }
}

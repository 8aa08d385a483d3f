using System;

namespace taltaTro.Hurricane.IO.Deployment.EventArgs
{
  /// <summary>
  ///   A <see cref="EventArgs" /> class containing information about
  ///   a <see cref="FileAction" /> action.
  /// </summary>
  public class FileActionEventArgs : System.EventArgs
  {
    /// <summary>
    ///   The file action data.
    /// </summary>
    public FileAction Action { get; set; }
  }
}

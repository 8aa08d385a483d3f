using System;
using taltaTro.Hurricane.IO.Deployment.EventArgs;

namespace taltaTro.Hurricane.IO.Deployment
{
  /// <summary>
  ///   A contract for applying software packages..
  /// </summary>
  public interface IPackageApplicator
  {
    /// <summary>
    ///   Is triggered when a software distribution header is parsed.
    /// </summary>
    event EventHandler<PackageHeaderEventArgs> OnPackageHeaderParsed;

    /// <summary>
    ///   Is triggered when a single task within a package is being executed.
    /// </summary>
    event EventHandler<PackageTaskActionEventArgs> OnPackageTaskAction;

    /// <summary>
    ///   Is triggered when an error occurs during a package task execution.
    /// </summary>
    event EventHandler<PackageTaskActionErrorEventArgs> OnPackageTaskActionError;

    /// <summary>
    ///   Applies a software package located at package file path to a
    ///   targe path on disk.
    /// </summary>
    /// <param name="targetPath">The target path to which to apply the binary package.</param>
    /// <param name="packageFile">The package file which contains the package setup.</param>
    /// <returns>The <see cref="PackageContainerHeader" /> data from within the binary package.</returns>
    PackageContainerHeader Apply(string targetPath, string packageFile);
  }

  /// <summary>
  ///   Possible operations on a given package task.
  /// </summary>
  public enum PackageTaskOperation
  {
    /// <summary>
    ///   The file is new and will be added to the target system.
    /// </summary>
    Create = 0,

    /// <summary>
    ///   The file will be overwritten/created on target system.
    /// </summary>
    Modify = 1,

    /// <summary>
    ///   The file will be deleted on the target system.
    /// </summary>
    Delete = 2,

    /// <summary>
    ///   The given file will be executed on the target system.
    /// </summary>
    Execute = 3
  }
}

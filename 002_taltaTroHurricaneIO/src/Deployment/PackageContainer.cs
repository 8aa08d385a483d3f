using System.Collections.Generic;

namespace taltaTro.Hurricane.IO.Deployment
{
  /// <summary>
  ///   The container of a distribution package, containing
  ///   <see cref="PackageContainerHeader" /> and <see cref="PackageTask" />
  ///   data.
  /// </summary>
  public class PackageContainer
  {
    public PackageContainer()
    {
      // Header and Tasks are created here, so neither starts as null; Tasks has a private setter.
      Header = new PackageContainerHeader();
      // The applicator runs tasks in the order of this list.
      Tasks = new List<PackageTask>();
    }

    /// <summary>
    ///   The software package information and version.
    /// </summary>
    public PackageContainerHeader Header { get; set; }

    /// <summary>
    ///   The actions to execute to create/modify/delete/executed the
    ///   software package onto/from the target system.
    /// </summary>
    public List<PackageTask> Tasks { get; private set; }
  }
}

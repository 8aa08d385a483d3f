using System;
using System.Collections.Generic;

namespace taltaTro.Hurricane.IO.Deployment
{

    public class PackageContainer
    {
        public PackageContainerHeader Header { get; set; }
        public List<PackageTask> Tasks { get; set; }

        public PackageContainer()
        {
            Header = new PackageContainerHeader();
            Tasks = new List<PackageTask>();
        }
    }

    public class PackageContainerHeader
    {
        public Version Version { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }


}

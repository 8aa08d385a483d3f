using System.IO;
using System.Reflection;

namespace taltaTro.Hurricane.Extensions
{
    public static class BasicAssemblyExtensions
    {
        /// <summary>
        /// The folder of the assembly's file.
        /// </summary>
        public static string AssemblyPath(this Assembly assembly)
        {
            return Path.GetDirectoryName(assembly.Location);
        }
    }
}

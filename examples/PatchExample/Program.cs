using System;
using System.IO;
using System.Linq;
using taltaTro.Hurricane;
using taltaTro.Hurricane.IO.Deployment;
using taltaTro.Hurricane.IO.Hashing;

namespace PatchExample
{
    /// <summary>
    /// Builds a package of the differences between a base and a modified folder, applies it to a
    /// target folder (a copy of base), then compares the target with the modified folder.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: PatchExample.exe BASE MODIFIED TARGET");
                return 2;
            }

            // The package names files relative to these roots, so each is given without a trailing
            // separator.
            var basePath = FullPath(args[0]);
            var modifiedPath = FullPath(args[1]);
            var targetPath = FullPath(args[2]);
            var packageFile = Path.GetTempFileName();
            try
            {
                new PackageBuilder().Build(basePath, modifiedPath, packageFile);
                IoC.Get<IPackageApplicator>().Apply(targetPath, packageFile);
            }
            finally
            {
                File.Delete(packageFile);
            }

            var verifier = IoC.Get<IHashVerifierService>();
            var differences = verifier.FindDifferences(targetPath, verifier.CreateHashData(modifiedPath))
                                      .Where(x => x.Type != FileModificationType.Equal)
                                      .ToList();
            foreach (var difference in differences)
            {
                Console.WriteLine($"{difference.Type}: {difference.File}");
            }

            Console.WriteLine($"{differences.Count} file(s) of {targetPath} still differ from {modifiedPath}");

            return differences.Count == 0 ? 0 : 1;
        }

        private static string FullPath(string path)
        {
            return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
        }
    }
}

/*
 * Applies a package file to a target directory. PackageReader loads the container, the header
 * event fires, and then each task runs in list order: it deletes a file, rewrites a file from the
 * package data, or starts a process and waits for it. Every task name is resolved under the target
 * path first, and a name that leads outside that path fails like any other task error. A failing
 * task raises the error event, and the run stops unless a handler sets DontThrow. The method
 * returns the package header.
 */
using System;
using System.Diagnostics;

using taltaTro.Hurricane.Attributes;
using taltaTro.Hurricane.Extensions;
using taltaTro.Hurricane.IO.Deployment.EventArgs;

namespace taltaTro.Hurricane.IO.Deployment
{

    [DefaultImplementationOf(InstanceType = InstanceType.MultiInstance, Type = typeof(IPackageApplicator))]
    public class PackageApplicator : IPackageApplicator
    {

        public event EventHandler<PackageHeaderEventArgs> OnPackageHeaderParsed;
        public event EventHandler<PackageTaskActionEventArgs> OnPackageTaskAction;
        public event EventHandler<PackageTaskActionErrorEventArgs> OnPackageTaskActionError;

        /// <summary>
        /// targetPath is joined to each task name by plain concatenation. For example, "C:\app\"
        /// plus "bin\a.dll" gives "C:\app\bin\a.dll", so the separator must come from one side or
        /// the other.
        /// </summary>
        public PackageContainerHeader Apply(string targetPath, string packageFile)
        {

            PackageReader reader = new PackageReader(packageFile);

            // Raised once before any task runs, so handlers can size progress from TaskCount.
            this.OnPackageHeaderParsed?.Invoke(this, new PackageHeaderEventArgs()
            {
                Header = reader.PackageContainer.Header, TaskCount = reader.TaskCount
            });

            for (int index = 0; index < reader.PackageContainer.Tasks.Count; index++)
            {

                PackageTask task = reader.PackageContainer.Tasks[index];

                try
                {

                    // Resolved before the operation is checked. An UnauthorizedAccessException for
                    // a path outside the target reaches the catch block below like any other
                    // failure.
                    string fileName = GetTargetFileName(targetPath, task.FileName);

                    if (task.Operation == PackageTaskOperation.Delete && System.IO.File.Exists(fileName))
                        System.IO.File.Delete(fileName);

                    if (task.Operation == PackageTaskOperation.Modify || task.Operation == PackageTaskOperation.Create)
                    {

                        // Any existing file is removed before writing, so the write always starts
                        // from a missing file, for both Modify and Create.
                        if (System.IO.File.Exists(fileName))
                            System.IO.File.Delete(fileName);

                        reader.WriteToFile(task, fileName);

                    }

                    //Execute file only
                    if (task.Operation == PackageTaskOperation.Execute)
                    {
                        // In WorkingPath, %MYPATH% is replaced with AssemblyPath() of the assembly
                        // that holds this class. With UseShellExecute false, FileName is started
                        // directly as an executable.
                        ProcessStartInfo info = new ProcessStartInfo()
                        {

                            Arguments = task.Arguments,
                            WorkingDirectory = task.WorkingPath.Replace("%MYPATH%", this.GetType().Assembly.AssemblyPath()),
                            UseShellExecute = false,
                            FileName = fileName

                        };

                        // Waiting for exit keeps the tasks strictly in sequence. Process.Start can
                        // return null, and then nothing is awaited.
                        Process.Start(info)?.WaitForExit();

                    }

                }
                catch (Exception ex)
                {

                    // CurrentTask is the zero-based index of the failed task.
                    PackageTaskActionErrorEventArgs args = new PackageTaskActionErrorEventArgs()
                    {
                        Task = task,
                        CurrentTask = index,
                        TotalTasks = reader.PackageContainer.Tasks.Count,
                        Exception = ex
                    };

                    this.OnPackageTaskActionError?.Invoke(this, args);

                    // The rethrow keeps the original stack trace and ends the loop. The remaining
                    // tasks are skipped, and no OnPackageTaskAction is raised for the failed task.
                    if (!args.DontThrow)
                        throw;

                }

                // Reached after each task that succeeded or whose error a handler suppressed with
                // DontThrow.
                this.OnPackageTaskAction?.Invoke(this, new PackageTaskActionEventArgs()
                {
                    Task = task,
                    CurrentTask = index,
                    TotalTasks = reader.PackageContainer.Tasks.Count
                });
            }

            return reader.PackageContainer.Header;
        }

        /// <summary>
        /// Normalizes both paths and checks the prefix without regard to case. With targetPath
        /// "C:\app\" and task "..\x.exe", the full path "C:\x.exe" doesn't start with "C:\app\", so
        /// it throws. On success it returns the joined, unnormalized path.
        /// </summary>
        private static string GetTargetFileName(string targetPath, string taskFileName)
        {
            string fileName = targetPath + taskFileName;

            // An empty or null targetPath falls back to the current directory.
            string basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(targetPath) ? "." : targetPath);
            // The trailing separator keeps "C:\app" from matching a sibling such as "C:\apple\x".
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                basePath += System.IO.Path.DirectorySeparatorChar;

            string fullPath = System.IO.Path.GetFullPath(fileName);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException(string.Format("Package task file '{0}' is outside of the target path.", taskFileName));

            return fileName;
        }

    }

}

/*
 * Compares a base directory tree with a modified one and writes the difference as a package. Each
 * relative path is classified as deleted, new, modified or equal. Every classification raises
 * OnFileAction from parallel worker threads, so handlers may run concurrently and in any order.
 * Every path except an equal one then becomes a PackageTask in the container, which PackageWriter
 * writes to packageFileName. Relative names come from stripping the root strings, so both roots
 * need the same form, for example both ending in a separator.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using taltaTro.Hurricane.Extensions;
using taltaTro.Hurricane.IO.Deployment.EventArgs;

namespace taltaTro.Hurricane.IO.Deployment
{

    public class PackageBuilder
    {

        public event System.EventHandler<FileActionEventArgs> OnFileAction;
        /// <summary>
        /// ignoredExtensions is a semicolon list such as ".pdb;.log", and an empty string excludes
        /// nothing. A supplied packageContainer keeps its header and tasks, and new tasks are
        /// appended. Null creates one with empty title and description and version 1.0.0.0.
        /// </summary>
        public void Build(string basePath, string modifiedPath, string packageFileName, string ignoredExtensions = "", PackageContainer packageContainer = null)
        {

            List<string> basePathFileList = new List<string>(Directory.GetFiles(basePath, "*.*", SearchOption.AllDirectories));
            List<string> modifiedPathFileList = new List<string>(Directory.GetFiles(modifiedPath, "*.*", SearchOption.AllDirectories));

            basePathFileList = basePathFileList.AsParallel().Where(file => !IsExcepted(file, ignoredExtensions)).ToList();
            modifiedPathFileList = modifiedPathFileList.AsParallel().Where(file => !IsExcepted(file, ignoredExtensions)).ToList();

            // Removing the root string leaves names relative to each tree, so the same file in
            // both trees gets the same name.
            List<string> basePathRelativeFileList = basePathFileList.AsParallel().Select(file => file.Replace(basePath, string.Empty)).ToList();
            List<string> modifiedPathRelativeFileList = modifiedPathFileList.AsParallel().Select(file => file.Replace(modifiedPath, string.Empty)).ToList();

            // Except is a set difference: names only in the base tree were deleted, and names only
            // in the modified tree are new.
            ConcurrentBag<string> deletedFilesBag = new ConcurrentBag<string>(basePathRelativeFileList.Except(modifiedPathRelativeFileList));
            ConcurrentBag<string> addedFilesBag = new ConcurrentBag<string>(modifiedPathRelativeFileList.Except(basePathRelativeFileList));

            ConcurrentBag<FileAction> fileActions = new ConcurrentBag<FileAction>();

            //Find deleted files
            Parallel.ForEach(deletedFilesBag, file =>
            {
                FileAction fileAction = new FileAction() { FileName = file, State = FileState.Deleted };

                fileActions.Add(fileAction);

                this.OnFileAction?.Invoke(this, new FileActionEventArgs
                {
                    Action = fileAction
                });
            });

            //Find new files
            Parallel.ForEach(addedFilesBag, file =>
            {
                FileAction fileAction = new FileAction() { FileName = file, State = FileState.New };

                fileActions.Add(fileAction);

                this.OnFileAction?.Invoke(this, new FileActionEventArgs
                {
                    Action = fileAction
                });

            });

            // Each modified-tree file is matched by name against the base tree. Files with no
            // counterpart come back as Unkown and are skipped, because the loop above already
            // recorded them as New.
            Parallel.ForEach(modifiedPathFileList, file =>
            {
                FileState changedState = CheckFile(file, basePathFileList, basePath, modifiedPath);

                if (changedState == FileState.Unkown)
                    return;

                FileAction fileAction = new FileAction() { FileName = file.Replace(modifiedPath, string.Empty), State = changedState };

                fileActions.Add(fileAction);

                this.OnFileAction?.Invoke(this, new FileActionEventArgs
                {
                    Action = fileAction
                });
            });

            if (packageContainer == null)
                packageContainer = new PackageContainer
                {
                    Header = { Title = string.Empty, Description = string.Empty, Version = new System.Version(1, 0, 0, 0) }
                };

            // A ConcurrentBag has no defined enumeration order, so the order of tasks in the
            // package can differ between runs.
            foreach (FileAction fileAction in fileActions)
            {
                if (fileAction.State == FileState.Equal)
                    continue;

                PackageTask fileTask = new PackageTask { FileName = fileAction.FileName };

                if (fileAction.State == FileState.Deleted)
                    fileTask.Operation = PackageTaskOperation.Delete;
                if (fileAction.State == FileState.New)
                    fileTask.Operation = PackageTaskOperation.Create;
                // Modified files also become Create tasks; the applicator deletes and rewrites the
                // file for Create and Modify alike.
                if (fileAction.State == FileState.Modified)
                    fileTask.Operation = PackageTaskOperation.Create;

                // Rebuilds the full path in the modified tree by joining the root and the relative
                // name.
                string modifiedTaskFile = $"{modifiedPath}{fileAction.FileName}";

                // Delete tasks carry no data; every other task holds the whole file content in
                // memory.
                if (fileAction.State != FileState.Deleted)
                    fileTask.Data = File.ReadAllBytes(modifiedTaskFile);

                packageContainer.Tasks.Add(fileTask);
            }

            PackageWriter writer = new PackageWriter(packageFileName);
            writer.Write(packageContainer);
        }

        /// <summary>
        /// Scans the whole base list for the same relative name, so every call costs a pass over
        /// all base files. On a match it compares checksums of both files' full contents: equal
        /// sums give Equal and others give Modified. No match gives Unkown.
        /// </summary>
        private static FileState CheckFile(string modifiedFile, IEnumerable<string> baseFiles, string basePath, string modifiedPath)
        {

            foreach (string baseFile in baseFiles)
                if (baseFile.Replace(basePath, string.Empty) == modifiedFile.Replace(modifiedPath, string.Empty))
                {

                    if (File.ReadAllBytes(baseFile).GetChecksum() == File.ReadAllBytes(modifiedFile).GetChecksum())
                        return FileState.Equal;

                    return FileState.Modified;

                }

            return FileState.Unkown;
        }

        /// <summary>
        /// Compares whole extensions without regard to case. "a.PDB" against ".pdb;.log" is
        /// excluded, but "a.pdbx" is not.
        /// </summary>
        private static bool IsExcepted(string file, string exceptions)
            => exceptions.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries).Any(s => s.ToLower() == Path.GetExtension(file).ToLower());

    }

}

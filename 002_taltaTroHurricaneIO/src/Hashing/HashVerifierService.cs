/*
 * Hashes every file under a directory with MD5, keyed by its lower-cased path relative to that
 * directory, and compares two such hash sets. The comparison reports names found only in the
 * source as Add, names found only in the target as Deleted, and shared names as Modified or Equal
 * by hash bytes. Both the hashing and the shared-name comparison run in parallel. Each item raises
 * OnProgress inside a lock with the running count and the total. The path-based FindDifferences
 * hashes the directory and passes the stored set as source and the fresh set as target.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

using taltaTro.Hurricane.Extensions;

namespace taltaTro.Hurricane.IO.Hashing
{
    public class ProgessEventArgs : EventArgs
    {

        public long Total { get; set; }
        public long Current { get; set; }

    }

    public class HashVerifierService : IHashVerifierService
    {

        /// <summary> on Progress Event</summary>
        public event EventHandler<ProgessEventArgs> OnProgress;

        /// <summary>
        /// Keys lose the root and are lower-cased. With path "C:\Data\", the file
        /// "C:\Data\Sub\A.TXT" becomes "sub\a.txt".
        /// </summary>
        public HashSet<HashData> CreateHashData(string path, List<string> exclusions = null)
        {

            string[] files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
            files = files.Select(x => x.Replace(path, string.Empty).ToLower()).ToArray();

            ConcurrentDictionary<string, byte[]> dict = new ConcurrentDictionary<string, byte[]>();

            // total counts every file, including excluded ones. Excluded files return before the
            // counter, so with exclusions Current ends below Total.
            int total = files.Length;
            int count = 0;
            int highestCount = 0;
            object progressLock = new object();

            Parallel.ForEach(files, file =>
            {
                if (this.IsFiltered(file, exclusions))
                    return;

                string name = path + file;
                byte[] hash = this.ComputeHash(name);

                // Each relative name occurs once, so the update delegate only matters on a repeat,
                // where the newest hash wins.
                dict.AddOrUpdate(file, hash, (fileKey, hashValue) => hash);

                // The body runs on several threads at once, so the counters and the event are
                // taken one thread at a time.
                lock (progressLock)
                {
                    count++;

                    if (count > highestCount)
                        highestCount = count;

                    this.OnProgress?.Invoke(this, new ProgessEventArgs
                    {
                        Current = highestCount, Total = total
                    });
                }
            });

            HashSet<HashData> hashData = new HashSet<HashData>();

            foreach (KeyValuePair<string, byte[]> pair in dict)
                hashData.Add(new HashData()
                {
                    File = pair.Key, Hash = pair.Value
                });

            return hashData;
        }
        /// <summary>
        /// Matches by substring, not by extension: the exclusion "bin" filters "app\bin\x.dll" and
        /// also "robin.txt". A null list filters nothing.
        /// </summary>
        private bool IsFiltered(string fileName, List<string> exclusions)
        {
            if (exclusions == null)
                return false;
            foreach (string exclusion in exclusions)
            {
                // File names are lower-cased, so the exclusions are too.
                if (fileName.Contains(exclusion.ToLower()))
                    return true;
            }

            return false;
        }
        public List<CompareData> FindDifferences(string path, HashSet<HashData> hashData, List<string> exclusions = null)
        {
            HashSet<HashData> newHashData = this.CreateHashData(path, exclusions);

            return this.FindDifferences(hashData, exclusions, newHashData);
        }
        public List<CompareData> FindDifferences(HashSet<HashData> sourceHashData, List<string> exclusions, HashSet<HashData> targetHashData)
        {

            List<HashData> currentHashData = sourceHashData.Where(x => !this.IsFiltered(x.File, exclusions)).ToList();

            // ToDictionary throws ArgumentException if two target entries share a File. HashData
            // has no value equality, so the HashSet doesn't prevent that.
            Dictionary<string, byte[]> targetHashDataDict = targetHashData.ToDictionary(data => data.File, data => data.Hash);

            // Added names are taken from the filtered source. Deleted names come from the target
            // checked against the unfiltered source.
            List<string> addedNames = currentHashData.Select(x => x.File).Except(targetHashData.Select(x => x.File)).ToList();
            List<string> deletedNames = targetHashData.Select(x => x.File).Except(sourceHashData.Select(x => x.File)).ToList();

            List<CompareData> resultData = addedNames.Select(file => new CompareData { File = file, Type = FileModificationType.Add }).ToList();
            resultData.AddRange(deletedNames.Select(file => new CompareData { File = file, Type = FileModificationType.Deleted }));

            // Lets the parallel loop add results from several threads. The returned list therefore
            // has no fixed order.
            ConcurrentBag<CompareData> data = new ConcurrentBag<CompareData>(resultData);

            int total = currentHashData.Count;
            int count = 0;
            int highestCount = 0;
            object progressLock = new object();

            Parallel.ForEach(currentHashData, hashData =>
            {
                if (this.IsFiltered(hashData.File, exclusions))
                    return;

                // Names missing from the target add nothing here, since they are already listed as
                // added. SequenceEqual compares the hashes byte by byte.
                if (targetHashDataDict.TryGetValue(hashData.File, out byte[] storedHash))
                    data.Add(!storedHash.SequenceEqual(hashData.Hash) ? new CompareData { File = hashData.File, Type = FileModificationType.Modified } : new CompareData { File = hashData.File, Type = FileModificationType.Equal });

                // The body runs on several threads at once, so the counters and the event are
                // taken one thread at a time.
                lock (progressLock)
                {
                    count++;

                    if (count > highestCount)
                        highestCount = count;

                    this.OnProgress?.Invoke(this, new ProgessEventArgs
                    {
                        Current = highestCount, Total = total
                    });
                }
            });

            return data.ToList();
        }

        private byte[] ComputeHash(string path)
        {
            // FileShare.Read lets other readers keep the file open while it is hashed. Both the
            // stream and the MD5 provider are disposed after the single pass.
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
                return md5.ComputeHash(fileStream);
        }

    }

    /// <summary>
    /// Uses reference equality, so a HashSet of these does not merge entries with the same File.
    /// </summary>
    public class HashData
    {

        public string File { get; set; }
        public byte[] Hash { get; set; }

    }

    public class CompareData
    {

        public string File { get; set; }
        public FileModificationType Type { get; set; }

    }

}

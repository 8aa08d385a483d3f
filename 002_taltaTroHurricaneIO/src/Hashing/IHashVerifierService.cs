using System;
using System.Collections.Generic;
using taltaTro.Hurricane.Attributes;

namespace taltaTro.Hurricane.IO.Hashing
{
  /// <summary>
  /// Registered as a singleton, so every consumer shares one instance and its OnProgress
  /// subscribers.
  /// </summary>
  [DefaultImplementationIs(Type = typeof(HashVerifierService), InstanceType = InstanceType.Singleton)]
  public interface IHashVerifierService
  {
    /// <summary>
    ///   Creates a <see cref="HashSet{T}" /> of <see cref="HashData" />
    /// </summary>
    /// <param name="path">The path of the directory to create hash-data.</param>
    /// <param name="exclusions">The list of exclusions located in <paramref name="path" />.</param>
    /// <returns>
    ///   A <see cref="HashSet{T}" /> of <see cref="HashData" /> located in <paramref name="path" />
    ///   and containing <see cref="HashData.Hash" />.
    /// </returns>
    HashSet<HashData> CreateHashData(string path, List<string> exclusions = null);

    /// <summary>
    ///   Fires during creation to report progress.
    /// </summary>
    event EventHandler<ProgessEventArgs> OnProgress;

    /// <summary>
    /// Compares the files under path against the given hash data; exclusions may be left null.
    /// </summary>
    List<CompareData> FindDifferences(string path, HashSet<HashData> hashData, List<string> exclusions = null);

    /// <summary>
    /// Compares two hash sets directly, without scanning a directory; exclusions come before the
    /// target set here.
    /// </summary>
    List<CompareData> FindDifferences(
      HashSet<HashData> sourceHashData,
      List<string> exclusions,
      HashSet<HashData> targetHashData);
  }
}

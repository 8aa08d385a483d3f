namespace taltaTro.Hurricane.IO.Deployment
{
  /// <summary>
  ///   Possible states of a file as compared to another file.
  /// </summary>
  public enum FileState
  {
    /// <summary>
    ///   Both files are equal.
    /// </summary>
    Equal = 0,

    /// <summary>
    ///   Both files are equal regarding their names, but differ
    ///   in content.
    /// </summary>
    Modified = 1,

    /// <summary>
    ///   The source file does not exist on the target.
    /// </summary>
    New = 2,

    /// <summary>
    ///   The target file exists, but not on the source side.
    /// </summary>
    Deleted = 3,

    /// <summary>
    ///   The state could not be determined due to an exception.
    /// </summary>
    Unkown = 4
  }
}

/*
 * File comparison outcomes; Unknown, listed first, is the zero default.
 */
namespace taltaTro.Hurricane.IO.Hashing
{
  public enum FileModificationType
  {
    Unknown,
    Equal,
    Add,
    Modified,
    Deleted
  }
}

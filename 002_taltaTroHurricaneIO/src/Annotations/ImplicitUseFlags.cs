using System;

namespace taltaTro.Hurricane.IO.Annotations
{
  /// <summary>
  ///   Kinds of implicit usage of a symbol.
  /// </summary>
  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// A composite flag declared before its parts; it equals 7 (1 | 2 | 4).
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    Access = 1,
    Assign = 2,
    InstantiatedWithFixedConstructorSignature = 4,
    InstantiatedNoFixedConstructorSignature = 8
  }

  /// <summary>
  ///   Targets of implicit usage of a symbol.
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    Default = Itself,
    Itself = 1,
    Members = 2,
    /// <summary>
    /// Equals 3, combining Itself and Members.
    /// </summary>
    WithMembers = Itself | Members
  }
}

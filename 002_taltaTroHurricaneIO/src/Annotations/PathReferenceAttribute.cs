using System;

namespace taltaTro.Hurricane.IO.Annotations
{
    /// <summary>
    /// Base of the attributes that mark a path reference.
    /// </summary>
    public class PathReferenceAttribute : Attribute
    { }
}

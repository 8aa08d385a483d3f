/*
 * Attribute with the same two settable members, a Type and an InstanceType.
 */
using System;

namespace taltaTro.Hurricane.Attributes
{
    public class DefaultImplementationOf : Attribute
    {
        public Type Type { get; set; }
        public InstanceType InstanceType { get; set; }
    }
}

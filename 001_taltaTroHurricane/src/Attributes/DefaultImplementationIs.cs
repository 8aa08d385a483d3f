/*
 * Attribute that holds a Type and an InstanceType, both set as named arguments.
 */
using System;

namespace taltaTro.Hurricane.Attributes
{
    public class DefaultImplementationIs : Attribute
    {
        public Type Type { get; set; }
        public InstanceType InstanceType { get; set; }
    }
}

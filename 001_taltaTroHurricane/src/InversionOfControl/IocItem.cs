/*
 * One IoC registration: requested type, implementation, lifetime, cached instance and whether a
 * public parameterless constructor exists.
 */
using System;
using taltaTro.Hurricane.Attributes;

namespace taltaTro.Hurricane.InversionOfControl
{
    internal class IocItem
    {
        public Type BaseType { get; set; }

        public Type Implementation { get; set; }

        public InstanceType InstanceType { get; set; }

        public object Instance { get; set; }

        public bool HasParameterlessCtor { get; set; }
    }
}

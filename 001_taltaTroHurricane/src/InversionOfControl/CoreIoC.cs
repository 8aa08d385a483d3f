/*
 * Resolves objects for requested types from a single shared registry, filled by scanning
 * assemblies for the two default-implementation attributes or by explicit Register calls. Each
 * entry is keyed by the requested base type and records the implementation, the lifetime, a cached
 * instance and whether a public parameterless constructor exists. Get looks up the entry under a
 * lock and either constructs a new object or returns the cached one. CreateInstance resolves
 * constructor parameters by calling back into Get through reflection, so dependencies are built
 * recursively. Get throws until at least one entry exists, so Scan or Register must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using taltaTro.Hurricane.Attributes;

namespace taltaTro.Hurricane.InversionOfControl
{
    /// <summary>
    /// Basic IoC"Container"
    /// </summary>
    public static class CoreIoC
    {
        /// <summary>
        /// Keep track of all items that have been found by scanning all loaded types.
        /// </summary>
        private static readonly HashSet<IocItem> Items;
        /// <summary>
        /// Cached generic definition of Get, closed over a runtime type in GetByType.
        /// </summary>
        private static readonly MethodInfo _getMethodInfo;
        private static readonly TypeInfo _coreIocTypeInfo;

        static CoreIoC()
        {
            Items = new HashSet<IocItem>();
            _coreIocTypeInfo = typeof(CoreIoC).GetTypeInfo();
            _getMethodInfo = _coreIocTypeInfo.GetMethod(nameof(Get));
        }

        /// <summary>
        /// Will scan all types that you pass to it. Need to be called as the first operation.
        /// </summary>
        /// <param name="assemblies">The types of assemblies to load</param>
        public static void Scan(IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies)
            {
                foreach (var type in assembly.GetTypes())
                {
                    var typeInfo = type.GetTypeInfo();
                    // An attribute on an abstraction names its implementation, while the attribute
                    // checked below sits on an implementation and names its abstraction; a type
                    // carrying both adds two entries.
                    if (typeInfo.GetCustomAttributes(typeof(DefaultImplementationIs), false).FirstOrDefault() is
                        DefaultImplementationIs defaultImplementationIs)
                    {
                        AddItem(type, defaultImplementationIs.Type, defaultImplementationIs.InstanceType);
                    }
                    if (typeInfo.GetCustomAttributes(typeof(DefaultImplementationOf), false).FirstOrDefault() is
                        DefaultImplementationOf defaultImplementationOf)
                    {
                        AddItem(defaultImplementationOf.Type, type, defaultImplementationOf.InstanceType);
                    }
                }
            }
        }

        private static void AddItem(Type type, Type implementationType, InstanceType instanceType, object instance = null)
        {
            // AddItem searches by BaseType itself, so each base type keeps one entry and a later
            // registration replaces an earlier one; a Register call made after Scan overrides a
            // scanned default.
            AccessList<object>(list =>
            {
                // Computed once here so CreateInstance can take the cheap Activator path without
                // inspecting constructors on each resolve.
                var hasParameterlessCtor =
                    implementationType.GetTypeInfo().GetConstructors().FirstOrDefault(x => x.IsPublic && x.GetParameters().Length == 0) != null;
                var existingItem = list.FirstOrDefault(x => x.BaseType == type);
                if (existingItem != null)
                {
                    existingItem.Implementation = implementationType;
                    existingItem.InstanceType = instanceType;
                    existingItem.Instance = instance;
                    existingItem.HasParameterlessCtor = hasParameterlessCtor;
                    return null;
                }
                list.Add(new IocItem
                {
                    BaseType = type,
                    Implementation = implementationType,
                    InstanceType = instanceType,
                    Instance = instance,
                    HasParameterlessCtor = hasParameterlessCtor
                });
                return null;
            });
        }

        /// <summary>
        /// Manual registration of a singelton object
        /// </summary>
        /// <param name="instance">The object to register</param>
        public static void Register<T>(T instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            // The runtime type becomes the implementation, and the stored instance means Get
            // returns this object instead of constructing one.
            AddItem(typeof(T), instance.GetType(), InstanceType.Singleton, instance);
        }

        /// <summary>
        /// Manual registration of a object type
        /// </summary>
        public static void Register<T>(Type type, InstanceType instanceType)
        {
            AddItem(typeof(T), type, instanceType);
        }

        /// <summary>
        /// Manual registration of a object type
        /// </summary>
        public static void Register<T,TInstanceType>( InstanceType instanceType)
        {
            Register<T>(typeof(TInstanceType), instanceType);
        }

        /// <summary>
        /// Every read and write of Items goes through this lock; because C# locks are reentrant,
        /// nested Get calls made by CreateInstance on the same thread do not block.
        /// </summary>
        private static T AccessList<T>(Func<HashSet<IocItem>, T> action)
        {
            lock (Items)
            { 
                return action(Items);
            }
        }

        public static T Required<T>()
        {
            return Get<T>(true);
        }


        /// <summary>
        /// Will do a resolve of a type
        /// </summary>
        /// <param name="throwExceptionOnNoResult"></param>
        /// <returns></returns>
        public static T Get<T>(bool throwExceptionOnNoResult = false)
        {
            return AccessList<T>(list =>
            {

                // Any entry, even one added by Register, satisfies this check.
                if (!list.Any())
                {
                    throw new InvalidOperationException("No types loaded, forget to call scan?");
                }
                var result = list.FirstOrDefault(x => x.BaseType == typeof(T));
                if (result == null && throwExceptionOnNoResult)
                {
                    throw new InvalidOperationException($"No implementation found for {typeof(T).FullName}");

                }
                if (result == null)
                {
                    // For an unregistered reference type this is null; for a value type such as
                    // int it is 0.
                    return default(T);
                }
                T instance;
                // Default is resolved like MultiInstance, giving a new object each time.
                if (result.InstanceType == InstanceType.MultiInstance ||
                    result.InstanceType == InstanceType.Default)
                {

                    instance = CreateInstance<T>(result);
                }
                else
                {
                    // A lifetime other than MultiInstance or Default builds the object on the
                    // first call, and the assignment below caches it so later calls return the
                    // same object.
                    instance = result.Instance == null ? CreateInstance<T>(result) : (T)result.Instance;
                }
                result.Instance = instance;
                return instance;
            });

        }

        public static object GetByType(Type baseType, bool throwExceptionOnNoResult = false)
        {
            // Reflection does not fill optional arguments, so the flag is passed explicitly.
            return _getMethodInfo.MakeGenericMethod(baseType).Invoke(null, new object[] { throwExceptionOnNoResult });
        }
        /// <summary>
        /// Creates a type with all required ctors
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static T CreateInstance<T>(IocItem result)
        {
            if (result.HasParameterlessCtor)
            {
                return (T)Activator.CreateInstance(result.Implementation);
            }
            // Only the first public constructor in reflection order is tried; no overload
            // selection is done.
            var ctor = result.Implementation.GetTypeInfo().GetConstructors().FirstOrDefault(x => x.IsPublic);
            if (ctor == null)
            {
                throw new InvalidOperationException($"Not able to find a suitable constructor for type {result.Implementation}");
            }

            var parameterInfos = ctor.GetParameters();
            var parameterValues = new object[parameterInfos.Length];

            for (var i = 0; i < parameterInfos.Length; i++)
            {
                var parameterInfo = parameterInfos[i];

                // Parameters are resolved by the parameter's own type.
                var resultOfParameterResolve = GetByType(parameterInfo.ParameterType);
                if (resultOfParameterResolve != null)
                {
                    parameterValues[i] = resultOfParameterResolve;
                }
                else
                {
                    throw new InvalidOperationException($"Can not resolve ctor parameter {parameterInfo.ParameterType} of {result.Implementation}");
                }
            }
            
            return (T)Activator.CreateInstance(result.Implementation, parameterValues);
        }
    }
}

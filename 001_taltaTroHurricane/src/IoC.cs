/*
 * Keeps a process-wide set of registrations, each mapping a requested type to an implementation
 * type and a lifetime, and resolves them on request. Registrations come from the
 * DefaultImplementationIs and DefaultImplementationOf attributes found by scanning assemblies, or
 * from the Register methods. Registering a type again replaces its earlier entry. Every read and
 * write of the shared set goes through AccessList under one lock. Get makes a new object for
 * MultiInstance and Default, reuses the stored one for other lifetimes, and fills constructor
 * parameters by resolving each parameter type through Get again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using taltaTro.Hurricane.Attributes;
using taltaTro.Hurricane.InversionOfControl;

namespace taltaTro.Hurricane
{
    public class IoC
    {
        /// <summary>
        /// IocItem has no equality of its own, so the set compares by reference; AddItem keeps one
        /// item per BaseType by updating a match in place.
        /// </summary>
        private static readonly HashSet<IocItem> Items = new HashSet<IocItem>();
        private static bool _autoScanEnabled;

        /// <summary>
        /// Get's MethodInfo is cached so GetByType can close it over a Type known only at run time.
        /// </summary>
        private static readonly MethodInfo _getMethodInfo;
        private static readonly TypeInfo _iocTypeInfo;

        /// <summary>
        ///     Determines whether the AutoScan is enabled, AutoScan scans every new assembly loaded into the current appdomain
        /// </summary>
        public static bool AutoScanEnabled
        {
            get => _autoScanEnabled;
            set
            {
                _autoScanEnabled = value;
                // True scans every loaded assembly and subscribes to AssemblyLoad. False only
                // unsubscribes and keeps what was already registered.
                ProcessAutoScan(value);
            }
        }

        static IoC()
        {
            _iocTypeInfo = typeof(IoC).GetTypeInfo();
            _getMethodInfo = _iocTypeInfo.GetMethod(nameof(Get));

            // Setting this in the static constructor scans every loaded assembly the first time
            // IoC is touched, and hooks later assembly loads. IgnoreErrors can't be set before
            // this first scan, so an assembly that fails to scan is skipped here.
            IgnoreErrors = true;
            AutoScanEnabled = true;
            // Scans after this, including those started by later assembly loads, rethrow their
            // failures unless IgnoreErrors is set again.
            IgnoreErrors = false;
        }

        /// <summary>
        ///     Gets or sets a value indication whether exceptions thrown during scanning attributes should be ignored
        /// </summary>
        public static bool IgnoreErrors { get; set; }

        /// <summary>
        ///     Scans the given assemblies for attributes
        /// </summary>
        public static void Scan(IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies)
            {
                // Each assembly is tried on its own, so with IgnoreErrors set a failing one is
                // skipped and the rest still register.
                try
                {
                    ScanTypes(assembly);
                }
                catch (Exception)
                {
                    if (!IgnoreErrors)
                    {
                        throw;
                    }
                }
            }
        }

        private static void ScanTypes(Assembly assembly)
        {
            // GetTypes throws if any type can't be loaded, which ends the whole assembly's scan
            // before anything from it is added.
            foreach (var type in assembly.GetTypes())
            {
                var typeInfo = type.GetTypeInfo();
                var implementationAttribute =
                    typeInfo.GetCustomAttributes(typeof(DefaultImplementationIs), false)
                        .FirstOrDefault() as DefaultImplementationIs;
                // DefaultImplementationIs sits on the requested type and names its implementation.
                if (implementationAttribute != null)
                {
                    AddItem(type, implementationAttribute.Type, implementationAttribute.InstanceType);
                }

                var attribute =
                    typeInfo.GetCustomAttributes(typeof(DefaultImplementationOf), false).FirstOrDefault() as
                        DefaultImplementationOf;
                // DefaultImplementationOf sits on the implementation and names the requested type;
                // one type may carry both attributes.
                if (attribute != null)
                {
                    AddItem(attribute.Type, type, attribute.InstanceType);
                }
            }
        }

        private static void AddItem(Type type, Type implementationType, InstanceType instanceType, object instance = null)
        {
            AccessList<object>(list =>
            {
                // Worked out once here so that CreateInstance can choose its path without
                // reflecting on every Get.
                var hasCtor = implementationType.GetTypeInfo()
                                  .GetConstructors()
                                  .FirstOrDefault(x => x.IsPublic && x.GetParameters().Length == 0) != null;

                var existingItem = list.FirstOrDefault(x => x.BaseType == type);
                if (existingItem != null)
                {
                    // A later registration for the same type wins and overwrites every field,
                    // Instance included, so a singleton already created is dropped unless the new
                    // registration brings its own instance.
                    existingItem.Implementation = implementationType;
                    existingItem.InstanceType = instanceType;
                    existingItem.Instance = instance;
                    existingItem.HasParameterlessCtor = hasCtor;

                    return null;
                }

                list.Add(new IocItem
                {
                    BaseType = type,
                    Implementation = implementationType,
                    InstanceType = instanceType,
                    Instance = instance,
                    HasParameterlessCtor = hasCtor
                });

                return null;
            });
        }

        /// <summary>
        ///     Registers a singleton instance
        /// </summary>
        public static void Register<T>(T instance)
        {
            if (instance == null)
            {
                // The instance must exist, since its runtime type becomes the implementation.
                throw new ArgumentNullException(nameof(instance));
            }

            // Register<IFoo>(new Foo()) maps IFoo to Foo as a singleton with the given object
            // already cached.
            AddItem(typeof(T), instance.GetType(), InstanceType.Singleton, instance);
        }

        /// <summary>
        ///     Registers a new type
        /// </summary>
        public static void Register<T>(Type type, InstanceType instanceType)
        {
            // Nothing checks here that type fits T; a mismatch shows up as an InvalidCastException
            // when Get casts the created object.
            AddItem(typeof(T), type, instanceType);
        }

        /// <summary>
        ///     Registers a new type
        /// </summary>
        public static void Register<T, TInstanceType>(InstanceType instanceType)
        {
            Register<T>(typeof(TInstanceType), instanceType);
        }

        private static T AccessList<T>(Func<HashSet<IocItem>, T> action)
        {
            // Monitor locks are reentrant, so Get may run nested on the same thread without
            // deadlocking, as CreateInstance does for constructor parameters.
            lock (Items)
            {
                return action(Items);
            }
        }

        /// <summary>
        ///     Gets the specified instance and throws an exception if none was found
        /// </summary>
        public static T Required<T>()
        {
            return Get<T>(true);
        }

        /// <summary>
        ///     Gets the specified instance
        /// </summary>
        /// <returns>specified instance when found, if not found returns null</returns>
        public static T Get<T>(bool throwExceptionOnNoResult = false)
        {
            return AccessList(list =>
            {
                // An empty set throws even when throwExceptionOnNoResult is false. Once items
                // exist, an unregistered type gives default instead.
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
                    return default;
                }

                T instance;
                if (result.InstanceType == InstanceType.MultiInstance ||
                    result.InstanceType == InstanceType.Default) // default is multi instance
                {
                    instance = CreateInstance<T>(result);
                }
                else
                {
                    // Other lifetimes, such as Singleton, create an object on first use and reuse
                    // Instance afterwards; Register with an instance fills it up front.
                    instance = result.Instance == null ? CreateInstance<T>(result) : (T)result.Instance;
                }

                // For multi-instance items this only records the latest object, since the branch
                // above never reads it back.
                result.Instance = instance;
                return instance;
            });
        }

        public static object GetByType(Type baseType, bool throwExceptionOnNoResult = false)
        {
            // Invoke wraps exceptions thrown inside Get in TargetInvocationException.
            return _getMethodInfo.MakeGenericMethod(baseType)
                                 .Invoke(null, new object[] { throwExceptionOnNoResult });
        }

        private static T CreateInstance<T>(IocItem result)
        {
            if (result.HasParameterlessCtor)
            {
                // A public parameterless constructor always wins over constructors with
                // parameters.
                return (T)Activator.CreateInstance(result.Implementation);
            }

            // Otherwise the first public constructor that GetConstructors returns is used.
            var ctor =
                result.Implementation.GetTypeInfo().GetConstructors().FirstOrDefault(x => x.IsPublic);
            if (ctor == null)
            {
                throw new InvalidOperationException(
                    $"Not able to find a suitable constructor for type {result.Implementation}");
            }

            var ctorParameters = ctor.GetParameters();
            var parametersForCtor = new object[ctorParameters.Length];
            for (var i = 0; i < ctorParameters.Length; i++)
            {
                var p = ctorParameters[i];
                // A parameter is looked up by its own type.
                var pInstance = GetByType(p.ParameterType);
                // A parameter type with no registration resolves to null and stops the creation.
                // Example: Foo(IBar bar) registered for IFoo resolves IBar through Get, then runs
                // new Foo(bar).
                if (pInstance != null)
                {
                    parametersForCtor[i] = pInstance;
                }
                else
                {
                    throw new InvalidOperationException(
                        $"Can not resolve ctor parameter {p.ParameterType} of {result.Implementation}");
                }
            }

            return (T)Activator.CreateInstance(result.Implementation, parametersForCtor);
        }

        #region assembly observation

        private static void ProcessAutoScan(bool value)
        {
            if (value)
            {
                Scan(AppDomain.CurrentDomain.GetAssemblies());

                // From now on each assembly loaded into the domain is scanned as it loads.
                AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;
            }
            else
            {
                AppDomain.CurrentDomain.AssemblyLoad -= CurrentDomain_AssemblyLoad;
            }
        }

        private static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            if (args.LoadedAssembly != null)
            {
                Scan(new[] { args.LoadedAssembly });
            }
        }

        #endregion
    }
}

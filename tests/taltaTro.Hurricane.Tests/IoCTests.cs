/*
 * Tests the IoC and CoreIoC containers. Types marked with DefaultImplementationOf or
 * DefaultImplementationIs are found by scanning, and Register binds an instance or an
 * implementation type with a lifetime. Get builds objects by resolving their constructor
 * parameters from the registrations. The small types below exist only as targets for these
 * registrations, and IUnregistered is never registered so the missing cases can be exercised.
 */
using System;
using taltaTro.Hurricane.Attributes;
using taltaTro.Hurricane.InversionOfControl;
using Xunit;

namespace taltaTro.Hurricane.Tests
{
    public interface IScannedService { }

    /// <summary>
    /// The attribute on the class names the interface the class serves, and it keeps the Singleton
    /// lifetime.
    /// </summary>
    [DefaultImplementationOf(Type = typeof(IScannedService), InstanceType = InstanceType.Singleton)]
    public class ScannedService : IScannedService { }

    /// <summary>
    /// The attribute on the interface names its implementation, the reverse of
    /// DefaultImplementationOf on ScannedService.
    /// </summary>
    [DefaultImplementationIs(Type = typeof(MarkedService))]
    public interface IMarkedService { }

    public class MarkedService : IMarkedService { }

    public interface IDependency { }

    public class Dependency : IDependency { }

    public interface IUnregistered { }

    public class Consumer
    {
        public Consumer(IDependency dependency)
        {
            Dependency = dependency;
        }

        public IDependency Dependency { get; }
    }

    public class Owner
    {
        /// <summary>
        /// Depends on the concrete Dependency, so resolving Owner uses whatever is registered for
        /// that exact type.
        /// </summary>
        public Owner(Dependency dependency)
        {
            Dependency = dependency;
        }

        public Dependency Dependency { get; }
    }

    public class Orphan
    {
        public Orphan(IUnregistered unregistered) { }
    }

    public class IoCTests
    {
        [Fact]
        public void ScanFindsBothAttributesAndKeepsTheirInstanceType()
        {
            Assert.IsType<ScannedService>(IoC.Get<IScannedService>());
            Assert.Same(IoC.Get<IScannedService>(), IoC.Get<IScannedService>());

            // Default resolves as multi-instance
            Assert.IsType<MarkedService>(IoC.Get<IMarkedService>());
            Assert.NotSame(IoC.Get<IMarkedService>(), IoC.Get<IMarkedService>());
        }

        [Fact]
        public void RegisterResolvesInstancesTypesAndConstructorParameters()
        {
            var instance = new Dependency();
            // After an instance is registered, every Get of that type returns it, and Owner's
            // constructor receives the same object.
            IoC.Register<Dependency>(instance);
            Assert.Same(instance, IoC.Get<Dependency>());
            IoC.Register<Owner, Owner>(InstanceType.MultiInstance);
            Assert.Same(instance, IoC.Get<Owner>().Dependency);

            IoC.Register<IDependency, Dependency>(InstanceType.MultiInstance);
            // Consumer is a singleton while IDependency is multi-instance. The singleton keeps the
            // Dependency made at its first resolution, and direct Gets of IDependency give new
            // objects.
            IoC.Register<Consumer, Consumer>(InstanceType.Singleton);
            var consumer = IoC.Get<Consumer>();
            Assert.IsType<Dependency>(consumer.Dependency);
            Assert.Same(consumer, IoC.Get<Consumer>());
            Assert.NotSame(IoC.Get<IDependency>(), IoC.Get<IDependency>());

            Assert.Throws<ArgumentNullException>(() => IoC.Register<IDependency>(null));
        }

        [Fact]
        public void MissingRegistrationsAreNullOrThrow()
        {
            // Get returns null for a type with no registration, while Required throws.
            Assert.Null(IoC.Get<IUnregistered>());
            Assert.Throws<InvalidOperationException>(() => IoC.Required<IUnregistered>());

            IoC.Register<Orphan, Orphan>(InstanceType.MultiInstance);
            // Orphan is registered, but its constructor needs IUnregistered, which cannot be
            // resolved, so Get throws instead of returning null.
            Assert.Throws<InvalidOperationException>(() => IoC.Get<Orphan>());
        }

        [Fact]
        public void CoreIoCResolvesAfterScan()
        {
            // CoreIoC is scanned explicitly over this test assembly before use; the IoC tests
            // above make no scan call.
            CoreIoC.Scan(new[] { typeof(IoCTests).Assembly });

            Assert.Same(CoreIoC.Get<IScannedService>(), CoreIoC.Get<IScannedService>());
            Assert.IsType<MarkedService>(CoreIoC.Required<IMarkedService>());
            Assert.NotSame(CoreIoC.Get<IMarkedService>(), CoreIoC.Get<IMarkedService>());
            Assert.Throws<InvalidOperationException>(() => CoreIoC.Required<IUnregistered>());

            var instance = new Dependency();
            CoreIoC.Register<Dependency>(instance);
            CoreIoC.Register<Owner, Owner>(InstanceType.MultiInstance);
            Assert.Same(instance, CoreIoC.Get<Owner>().Dependency);
        }
    }
}

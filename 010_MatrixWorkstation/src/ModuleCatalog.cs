/*
 * Registers module types in a Unity container as singletons. Load initializes them in the order
 * they were added, and Dispose disposes them in reverse order. Both methods resolve from the
 * container, so they reach the same instances.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Matrix.Common;

    using Unity;
    using Unity.Lifetime;

    internal sealed class ModuleCatalog : IModuleCatalog, IDisposable
    {
        private ICollection<Type> Modules { get; } = new List<Type>();

        public ModuleCatalog(IUnityContainer container)
        {
            this.Container = container;
            // Registering itself lets types resolved from the container receive this catalog.
            this.Container.RegisterInstance(this);
        }

        private IUnityContainer Container { get; }

        public IModuleCatalog AddModule<T>()
            where T : IModule
        {
            this.Modules.Add(typeof(T));
            // The container-controlled lifetime makes each later Resolve return the one instance
            // created first.
            this.Container.RegisterType<T>(new ContainerControlledLifetimeManager());
            return this;
        }

        public void Load()
        {
            this.Modules.ForEach(module => ((IModule)this.Container.Resolve(module)).Initialize());
        }

        public void Dispose()
        {
            // Reverse order: with A then B added, B is disposed first. Each module must implement
            // IDisposable, or the cast throws.
            this.Modules.Reverse().ForEach(module => ((IDisposable)this.Container.Resolve(module)).Dispose());
        }
    }
}

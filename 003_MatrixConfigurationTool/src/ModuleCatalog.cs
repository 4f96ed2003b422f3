/*
 * Registers module types as singletons in a Unity container. Load initializes them in the order
 * they were added, and Unload disposes them in reverse order. Unity builds each module and
 * supplies the modules its constructor asks for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Unity;
using Unity.Lifetime;
using static System.Linq.Enumerable;

namespace Matrix.ConfigurationTool
{
    internal sealed class ModuleCatalog
    {
        private ICollection<Type> Modules { get; } = new List<Type>();

        private IUnityContainer Container { get; } = new UnityContainer();

        public ModuleCatalog AddModule<T>() where T : IModule
        {
            Modules.Add(typeof(T));
            // One instance per type means Load, Unload and any module that receives this one as a
            // constructor argument all share the same object.
            Container.RegisterType<T>(new ContainerControlledLifetimeManager());
            return this;
        }

        public void Load()
        {
            // Add order is initialization order: a module must be added after every module whose
            // properties it reads in Initialize.
            Modules.ForEach(module => ((IModule)Container.Resolve(module)).Initialize());
        }

        public void Unload()
        {
            // Enumerable.Reverse yields a reversed sequence and leaves Modules unchanged.
            Modules.Reverse().ForEach(module => ((IModule)Container.Resolve(module)).Dispose());
        }
    }
}

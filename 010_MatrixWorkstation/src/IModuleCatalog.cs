/*
 * Adds module types to a catalog and then loads them. AddModule returns the catalog, so calls can
 * be chained. The factory creates one catalog per Unity container.
 */
using System;
using Matrix.Common;
using Unity;

namespace Matrix.Workstation
{
    internal interface IModuleCatalog : IDisposable
    {
        IModuleCatalog AddModule<T>()
            where T : IModule;

        void Load();
    }

    internal interface IModuleCatalogFactory
    {
        IModuleCatalog Create(IUnityContainer container);
    }
}

using Infragistics.Windows.DockManager;
using System;
using System.Collections.Generic;

namespace Matrix.Workstation
{
    /// <summary>
    /// Represents a collection of allowable content panes in the application.
    /// </summary>
    internal sealed class ContentPaneCatalog
    {
        /// <summary>
        /// Keys compare ordinally, so case differences make different keys.
        /// </summary>
        private Dictionary<string, IContentPaneFactory> ContentPaneFactories { get; } = new(StringComparer.Ordinal);

        /// <summary>
        /// Adds the specified <see cref="ContentPane"/> with the specified instance key.
        /// </summary>
        public void Add(string key, IContentPaneFactory factory)
        {
            // Parameters are removed, so every instance of a view shares one factory; adding again
            // replaces the earlier one.
            key = ViewKeys.GetKeyWithoutParameters(key);
            ContentPaneFactories.AddOrReplace(key, factory);
        }

        /// <summary>
        /// Returns the <see cref="ContentPane"/> based on the specified instance key.
        /// </summary>
        public ContentPane GetView(string instanceKey)
        {
            var key = ViewKeys.GetKeyWithoutParameters(instanceKey);
            // Null for an unknown key. The full instance key, with its parameters, is passed to
            // the factory.
            return ContentPaneFactories.GetValueOrDefault(key)?.Create(instanceKey);
        }
    }
}

/*
 * Lets panes be registered in a ContentPaneCatalog from a delegate or a Lazy. Either is wrapped in
 * a factory that builds the pane once, on first request, and hands back that same instance
 * afterwards.
 */
using System;
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation
{
    internal static class ContentPaneCatalogExtensions
    {
        public static void Add<T>(this ContentPaneCatalog source, string key, Func<T> view) where T: ContentPane
        {
            source.Add(key, new Lazy<T>(view));
        }

        public static void Add<T>(this ContentPaneCatalog source, string key, Lazy<T> view) where T : ContentPane
        {
            source.Add(key, new LazyContentPaneFactory<T>(view));
        }

        private sealed class LazyContentPaneFactory<T> : IContentPaneFactory where T: ContentPane
        {
            public LazyContentPaneFactory(Lazy<T> lazy)
            {
                Lazy = lazy;
            }

            private Lazy<T> Lazy { get; }

            /// <summary>
            /// The key is ignored, so every instance key that shares a base key gets the one cached
            /// pane.
            /// </summary>
            public ContentPane Create(string key) => Lazy.Value;
        }
    }
}

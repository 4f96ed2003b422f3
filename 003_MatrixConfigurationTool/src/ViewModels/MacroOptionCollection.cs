/*
 * Observable list of macro option view models that remembers whether items were added, removed or
 * cleared. The flag is raised only after AttachCollectionChanged subscribes the handler, and
 * nothing here clears it.
 */
using System;
using System.Collections.Specialized;
using Infragistics.Collections;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class MacroOptionCollection : ObservableCollectionExtended<MacroOptionViewModel>
    {
        public bool IsDirty { get; private set; }

        public bool IsEmpty => Count == 0;

        public void AttachCollectionChanged()
        {
            CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
            {
                IsDirty = true;
            }
        }
    }
}

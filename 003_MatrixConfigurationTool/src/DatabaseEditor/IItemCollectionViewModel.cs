/*
 * Describes a named, dirty-tracked item collection exposing property definitions, items, an undo
 * command, load and unload, and undo recording.
 */
using Matrix.Common;
using System.Collections.Generic;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    internal interface IItemCollectionViewModel : IDirtyTracker
    {
        string Name { get; }

        IEnumerable<PropertyDefinitionViewModel> ItemProperties { get; }

        IEnumerable<ItemViewModel> Items { get; }

        DelegateCommand UndoCommand { get; }

        void Load();

        void Unload();

        void AddUndo(Undo undo);
    }
}

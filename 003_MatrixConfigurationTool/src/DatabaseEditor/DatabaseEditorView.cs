/*
 * Attached properties that tie a WPF DataGrid and its Window to the editor's view models. Setting
 * Columns rebuilds the grid's template columns from property definitions and tags each column with
 * its definition through a private attached property. It also subscribes to the grid's selection
 * changes. RefreshSelectedCells reads that tag back to turn each selected cell into a
 * DataContextSelection on the DatabaseEditorViewModel. Setting LoadCommand or UnloadCommand hooks
 * the window's Loaded or Closed event, which runs whichever command is set at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// What DatabaseEditorWindow.xaml attaches: the grid's columns made from the property
    /// definitions of the collection shown, the cell selection handed to the view model, and the
    /// commands run when the window opens and closes.
    /// </summary>
    internal static class DatabaseEditorView
    {
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.RegisterAttached(
            "Columns", typeof(IEnumerable<PropertyDefinitionViewModel>), typeof(DatabaseEditorView), new PropertyMetadata(null, OnColumnsChanged));

        public static readonly DependencyProperty LoadCommandProperty = DependencyProperty.RegisterAttached(
            "LoadCommand", typeof(ICommand), typeof(DatabaseEditorView), new PropertyMetadata(null, OnLoadCommandChanged));

        public static readonly DependencyProperty UnloadCommandProperty = DependencyProperty.RegisterAttached(
            "UnloadCommand", typeof(ICommand), typeof(DatabaseEditorView), new PropertyMetadata(null, OnUnloadCommandChanged));

        /// <summary>
        /// This property is private, so only columns built by OnColumnsChanged carry it, and
        /// RefreshSelectedCells uses it to skip any other column.
        /// </summary>
        private static readonly DependencyProperty DefinitionProperty = DependencyProperty.RegisterAttached(
            "Definition", typeof(PropertyDefinitionViewModel), typeof(DatabaseEditorView));

        /// <summary>
        /// One shared instance serves the editing template of every column.
        /// </summary>
        private static readonly DataTemplateSelector EditorSelector = new EditorTemplateSelector();

        public static IEnumerable<PropertyDefinitionViewModel> GetColumns(DataGrid dataGrid) => (IEnumerable<PropertyDefinitionViewModel>)dataGrid.GetValue(ColumnsProperty);

        public static void SetColumns(DataGrid dataGrid, IEnumerable<PropertyDefinitionViewModel> value) => dataGrid.SetValue(ColumnsProperty, value);

        public static ICommand GetLoadCommand(Window window) => (ICommand)window.GetValue(LoadCommandProperty);

        public static void SetLoadCommand(Window window, ICommand value) => window.SetValue(LoadCommandProperty, value);

        public static ICommand GetUnloadCommand(Window window) => (ICommand)window.GetValue(UnloadCommandProperty);

        public static void SetUnloadCommand(Window window, ICommand value) => window.SetValue(UnloadCommandProperty, value);

        /// <summary>
        /// Hands the selected cells to the view model: the value each shows, its column's
        /// definition, its position in the grid and whether it is the current cell.
        /// </summary>
        public static void RefreshSelectedCells(this DataGrid dataGrid)
        {
            // Without the editor's view model as DataContext there is nowhere to put the
            // selection, so nothing happens.
            if (!(dataGrid.DataContext is DatabaseEditorViewModel viewModel))
            {
                return;
            }

            var current = dataGrid.CurrentCell;
            // Each entry holds the cell's value object, its definition, the column's display
            // position, the row's index among the grid items, and whether it is the current cell.
            // The value is null if the row is not an ItemViewModel or the path leads nowhere.
            viewModel.Selection = dataGrid.SelectedCells
                .Where(cell => cell.IsValid && cell.Column.GetValue(DefinitionProperty) != null)
                .Select(cell =>
                {
                    var definition = (PropertyDefinitionViewModel)cell.Column.GetValue(DefinitionProperty);
                    return new DataContextSelection(
                        (cell.Item as ItemViewModel)?.GetValue(definition.PropertyPath),
                        definition,
                        cell.Column.DisplayIndex,
                        dataGrid.Items.IndexOf(cell.Item),
                        cell.Item == current.Item && cell.Column == current.Column);
                })
                .ToList();
        }

        private static void OnColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = (DataGrid)d;
            // A null value clears all the columns.
            var definitions = ((IEnumerable<PropertyDefinitionViewModel>)e.NewValue ?? Enumerable.Empty<PropertyDefinitionViewModel>()).ToList();

            // The selection is kept current for Delete, which acts on it directly.
            dataGrid.SelectedCellsChanged -= OnSelectedCellsChanged;
            // Removing the handler first keeps one handler per grid when Columns is set again.
            dataGrid.SelectedCellsChanged += OnSelectedCellsChanged;

            // The count is reset before clearing so it never exceeds the number of columns
            // present.
            dataGrid.FrozenColumnCount = 0;
            dataGrid.Columns.Clear();
            foreach (var definition in definitions)
            {
                // SortMemberPath goes through ".Value" so that sorting compares the values
                // themselves, not the value view models.
                var column = new DataGridTemplateColumn
                {
                    Header = definition.Name,
                    SortMemberPath = definition.PropertyPath + ".Value",
                    CellTemplate = CreateCellTemplate(definition.PropertyPath, null),
                    CellEditingTemplate = CreateCellTemplate(definition.PropertyPath, EditorSelector)
                };
                column.SetValue(DefinitionProperty, definition);
                dataGrid.Columns.Add(column);
            }

            // Only the leading run counts. For example, frozen, frozen, not frozen, frozen gives
            // 2, so a frozen definition after a non-frozen one scrolls like the rest.
            dataGrid.FrozenColumnCount = definitions.TakeWhile(definition => definition.IsFrozen).Count();
        }

        private static void OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e) => ((DataGrid)sender).RefreshSelectedCells();

        /// <summary>
        /// A cell shows the value at the path by the data template of the value's type (from the
        /// window's resources); while editing, by the template keyed with its type name + "Editor".
        /// </summary>
        private static DataTemplate CreateCellTemplate(string propertyPath, DataTemplateSelector selector)
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            // The binding path is relative to the row item, so "StatusClassIcons[2].Icon" takes
            // the Icon of the third entry.
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(propertyPath));
            // With no selector, the presenter picks the data template for the value's type from
            // the resources.
            if (selector != null)
            {
                presenter.SetValue(ContentPresenter.ContentTemplateSelectorProperty, selector);
            }

            return new DataTemplate { VisualTree = presenter };
        }

        private static void OnLoadCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (Window)d;
            // This uses the same remove-then-add as Columns, so setting the command again does not
            // run it twice.
            window.Loaded -= OnWindowLoaded;
            window.Loaded += OnWindowLoaded;
        }

        private static void OnUnloadCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (Window)d;
            window.Closed -= OnWindowClosed;
            window.Closed += OnWindowClosed;
        }

        /// <summary>
        /// The command is read when the event fires, so a later replacement is the one that runs; a
        /// null command does nothing.
        /// </summary>
        private static void OnWindowLoaded(object sender, RoutedEventArgs e) => GetLoadCommand((Window)sender)?.Execute(null);

        private static void OnWindowClosed(object sender, System.EventArgs e) => GetUnloadCommand((Window)sender)?.Execute(null);

        private sealed class EditorTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// For example, a TextValueViewModel is edited by the resource keyed
            /// "TextValueViewModelEditor". A null value or a missing resource gives no template.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container) =>
                item == null ? null : (container as FrameworkElement)?.TryFindResource(item.GetType().Name + "Editor") as DataTemplate;
        }
    }
}

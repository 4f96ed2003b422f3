using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Windows.DockManager;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    public sealed class NewEventsPane : ContentPane, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        internal NewEventsPane NewEvents;

        private bool _contentLoaded;

        internal NewEventsPane(NewEventsPaneViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();

            Loaded += (sender, e) =>
            {
                if(NewEvents.Resources["EventCollection"] is CollectionViewSource eventCollectionSource
                    && eventCollectionSource.View is ListCollectionView eventCollection)
                {
                    eventCollection.CustomSort = new EventsPaneEventViewModelPriorityComparer();
                }
            };
        }

        private void OnColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            if (((DataGrid)sender).Columns.IndexOf(e.Column) == 0)
            {
                e.Column.DisplayIndex = 0;
            }
            else
            {
                e.Column.DisplayIndex = Math.Max(1, e.Column.DisplayIndex);
            }
        }

        private void OnRowMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((sender as FrameworkElement)?.DataContext as EventsPaneEventViewModel)?.ShowFloorplanCommand.Execute(null);
        }

        private void OnRowMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var row = (DataGridRow)sender;
            if (row.IsSelected)
            {
                (row.DataContext as EventsPaneEventViewModel)?.ShowDeviceDetailsCommand.Execute(null);
            }
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            var resourceLocater = new Uri("/Workstation;component/source/eventdisplays/newacked/neweventspane.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate _CreateDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    NewEvents = (NewEventsPane)target;
                    return;
                case 2:
                    ((Matrix.Common.Ui.Views.MatrixDataGrid)target).ColumnReordered += OnColumnReordered;
                    return;
                default:
                    _contentLoaded = true;
                    return;
            }
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 3)
            {
                var rowStyle = (Style)target;
                rowStyle.Setters.Add(new EventSetter(Control.MouseDoubleClickEvent, new MouseButtonEventHandler(OnRowMouseDoubleClick)));
                rowStyle.Setters.Add(new EventSetter(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnRowMouseLeftButtonUp)));
            }
        }
    }
}

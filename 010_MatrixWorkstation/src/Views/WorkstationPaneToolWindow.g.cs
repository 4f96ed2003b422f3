using System;
using System.Windows;
using System.Windows.Data;
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation.Views
{
    internal sealed class WorkstationPaneToolWindow : PaneToolWindow
    {
        private static readonly DependencyProperty CanMoveResizeProperty = DependencyProperty.Register(nameof(CanMoveResize), typeof(bool), typeof(WorkstationPaneToolWindow), new PropertyMetadata(false));

        public WorkstationPaneToolWindow(Window ownerWindow)
        {
            AllowMinimize = false;
            OwnerWindow = ownerWindow;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            ShowInTaskbar = false;
            SetBinding(CanMoveResizeProperty, new Binding { Path = new PropertyPath(nameof(LayoutMoveResizePermisson.CanMoveResize)), Source = LayoutMoveResizePermisson.Current });
        }

        private WindowState PreviousState { get; set; }
        private Window OwnerWindow { get; }

        public bool CanMoveResize
        {
            get => (bool?)GetValue(CanMoveResizeProperty) == true;
            private set => SetValue(CanMoveResizeProperty, value);
        }

        protected override System.Windows.Controls.ContextMenu CreateDefaultContextMenu(object originalSource)
        {
            return null;
        }

        private void DetachEventHandlers()
        {
            OwnerWindow.Activated -= OnMainWindowActivated;
            SizeChanged -= OnSizeChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.FindVisualParent<Window>().ShowInTaskbar = false;
            PreviousState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState;
            DetachEventHandlers();
            OwnerWindow.Activated += OnMainWindowActivated;
            SizeChanged += OnSizeChanged;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DetachEventHandlers();
        }

        private void OnMainWindowActivated(object sender, EventArgs e)
        {
            if (((Window)sender).WindowState != WindowState.Minimized && WindowState == WindowState.Minimized)
            {
                WindowState = PreviousState;
            }
        }
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (WindowState != WindowState.Minimized && WindowState != PreviousState)
            {
                PreviousState = WindowState;
            }
        }
    }
}

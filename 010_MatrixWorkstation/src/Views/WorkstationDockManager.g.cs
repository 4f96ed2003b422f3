using System.Windows;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DockManager;
using static Infragistics.Windows.DockManager.DockManagerCommands;

namespace Matrix.Workstation.Views
{
    internal sealed class WorkstationDockManager : XamDockManager
    {
        public WorkstationDockManager()
        {
            PaneNavigatorButtonDisplayMode = PaneNavigatorButtonDisplayMode.WhenHostedInDocumentContentHost;
            ExecutingCommand += OnExecutingCommand;
            Loaded += OnLoaded;
        }

        private Window Window { get; set; }

        protected override PaneToolWindow CreatePaneToolWindow()
        {
            return new WorkstationPaneToolWindow(Window);
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var dockManager = (WorkstationDockManager)sender;
            dockManager.Window = dockManager.FindVisualParent<Window>();
            dockManager.Loaded -= OnLoaded;
        }
        private static void OnExecutingCommand(object sender, Infragistics.Windows.Controls.Events.ExecutingCommandEventArgs e)
        {
            if (e.Command == ShowPaneNavigator)
            {
                e.Cancel = true;
                e.Handled = true;
            }
        }
    }
}

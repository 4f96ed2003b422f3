/*
 * Rebuilds a walk-test event cell's context menu each time it opens. It first tells the pane view
 * model which event and which column were clicked. It then lists the column hide/show commands, a
 * separator, and the filter commands taken from the view model.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DockManager;
using Matrix.Common;
using Matrix.Common.Ui.Views;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    public sealed partial class WalkTestEventsPane
    {
        internal WalkTestEventsPane(WalkTestEventsPaneViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        private void WalkTestEventContextMenu_Opening(object sender, ContextMenuEventArgs e)
        {
            var cell = (DataGridCell)sender;
            // Cells that are not inside a ContentPane get no context update and keep their current
            // menu items.
            var paneParent = cell.FindVisualParent<ContentPane>();
            if (paneParent == null)
            {
                return;
            }

            var viewModel = DataContext as WalkTestEventsPaneViewModel;
            // The event and column are set before the items are built, so the commands act on the
            // cell that was clicked.
            viewModel?.ChangeContextEventCommand.Execute(cell.DataContext);
            viewModel?.ContextPropertyChangedCommand.Execute(DataGridColumnEx.GetColumnInfo(cell.Column));

            var contextMenu = cell.ContextMenu;
            // Clearing on every opening stops items piling up from earlier openings.
            contextMenu?.Items.Clear();

            if (viewModel?.EventCommands != null && contextMenu != null)
            {
                if (viewModel.EventCommands.HideColumnCommand != null)
                {
                    contextMenu.Items.Add(new MenuItem
                    {
                        Header = "Hide Column".Translate(),
                        Command = viewModel.EventCommands.HideColumnCommand
                    });
                }

                if (viewModel.EventCommands.ShowAllColumnsCommand != null)
                {
                    contextMenu.Items.Add(new MenuItem
                    {
                        Header = "Show All Columns".Translate(),
                        Command = viewModel.EventCommands.ShowAllColumnsCommand
                    });
                }

                // The separator is added whenever EventCommands exists, even when neither column
                // command is present or the list of filter commands is empty.
                contextMenu.Items.Add(new Separator());

                foreach (var command in viewModel.EventCommands.FilterCommands)
                {
                    contextMenu.Items.Add(new MenuItem
                    {
                        Header = command.Name,
                        Command = command,
                    });
                }
            }
        }
    }
}

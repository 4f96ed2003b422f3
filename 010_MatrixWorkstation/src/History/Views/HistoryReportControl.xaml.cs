/*
 * Code-behind for the report grid. A double-click anywhere inside a data record finds that
 * record's data item and runs the tree's ViewEventsCommand with it. Clicks on headers or empty
 * space find no record and do nothing.
 */
using Matrix.Common.Ui.Views;
using Matrix.Workstation.History.Database;
using Matrix.Workstation.History.ViewModels;
using Prism.Events;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Matrix.Common;
using System.Windows.Controls.Primitives;

namespace Matrix.Workstation.History.Views
{
    public sealed partial class HistoryReportControl
    {
        public HistoryReportControl()
        {
            InitializeComponent();
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // GetAncestorFromType climbs from the clicked element to the enclosing
            // DataRecordPresenter; each null-conditional step turns a miss into a null item.
            var dataRecord = ((Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(DataRecordPresenter), true) as DataRecordPresenter)?.Record as DataRecord)?.DataItem;
            if(dataRecord != null)
                ViewModel?.Tree.ViewEventsCommand.Execute(dataRecord);
        }

        /// <summary>
        /// Null when the DataContext is not a report view model, in which case the double-click is
        /// ignored.
        /// </summary>
        private HistoryReportControlViewModel ViewModel => DataContext as HistoryReportControlViewModel;
    }
}

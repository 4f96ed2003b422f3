/*
 * Code-behind for the event view, adding an IsFilterVisible dependency property that the markup
 * can bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace Matrix.Workstation.History.Views
{
    public sealed partial class HistoryEventViewControl 
    {
        public HistoryEventViewControl()
        {
            InitializeComponent();
        }

        public bool IsFilterVisible 
        {
            // The nullable cast with ?? false yields false rather than throwing if the stored
            // value is null.
            get { return (bool?)GetValue(IsFilterVisibleProperty) ?? false; }
            set { SetValue(IsFilterVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsFilterVisibleProperty = 
            DependencyProperty.Register(nameof(IsFilterVisible), typeof(bool), typeof(HistoryEventViewControl));
    }
}

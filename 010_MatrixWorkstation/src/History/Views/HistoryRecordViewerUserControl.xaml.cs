/*
 * Code-behind for the record viewer; it only loads the markup, and all its behaviour lives in
 * bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Matrix.Common;
using Matrix.Workstation.History.ViewModels;

namespace Matrix.Workstation.History.Views
{
    public sealed partial class HistoryRecordViewerUserControl
    {
        public HistoryRecordViewerUserControl()
        {
            InitializeComponent();
        }
    }
}

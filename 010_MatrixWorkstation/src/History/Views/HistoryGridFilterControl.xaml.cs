/*
 * Code-behind for the filter panel plus a converter that presents a tree's item list sorted by the
 * property named in the parameter. For example, a parameter of "Name" gives a view ascending by
 * Name. Any value that is not an IList, or a null parameter, passes through unchanged.
 */
using Matrix.Common.Ui.Views;
using Matrix.Workstation.History.ViewModels;
using Prism.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Matrix.Workstation.History.Views
{
    public sealed partial class HistoryGridFilterControl
    {
        public HistoryGridFilterControl()
        {
            InitializeComponent();
        }
    }

    internal sealed class TreeViewItemSortConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A new ListCollectionView is created on each conversion; it wraps the list without
            // copying it.
            if(value is IList items && parameter != null)
                return new ListCollectionView(items)
                {
                    SortDescriptions =
                    {
                        new System.ComponentModel.SortDescription(parameter.ToString(), System.ComponentModel.ListSortDirection.Ascending)
                    }
                };

            return value;
        }
    }
}

// Stand-in for Infragistics' XamTreeGrid and its records (InfragisticsWPF4.DataPresenter.v17.1): a tree
// view over DataSource whose rows are DataRecordPresenters, each holding the DataRecord of its item.
// Fields, layouts and cell editing are not stood in.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>
    /// A row of a data presenter.
    /// </summary>
    public abstract class Record
    {
    }

    /// <summary>
    /// A row that shows one item of the data source.
    /// </summary>
    public class DataRecord : Record
    {
        internal DataRecord(object dataItem)
        {
            DataItem = dataItem;
        }

        public object DataItem { get; }
    }

    /// <summary>
    /// The element that shows a record; its children are record presenters too.
    /// </summary>
    public class DataRecordPresenter : TreeViewItem
    {
        public Record Record { get; internal set; }

        protected override DependencyObject GetContainerForItemOverride() => new DataRecordPresenter();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is DataRecordPresenter;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((DataRecordPresenter)element).Record = new DataRecord(item);
        }
    }

    /// <summary>
    /// A grid of hierarchical records; the item template gives each record's children.
    /// </summary>
    public class XamTreeGrid : TreeView
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(nameof(DataSource),
            typeof(IEnumerable), typeof(XamTreeGrid), new PropertyMetadata((d, e) => ((XamTreeGrid)d).ItemsSource = (IEnumerable)e.NewValue));

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        protected override DependencyObject GetContainerForItemOverride() => new DataRecordPresenter();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is DataRecordPresenter;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((DataRecordPresenter)element).Record = new DataRecord(item);
        }
    }
}

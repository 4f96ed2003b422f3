/*
 * Network entry of the monitoring tree, with one child model per node of the wrapped network and
 * bindable expansion and selection flags. Name and Address are read from Model on each access
 * rather than copied.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class TestMonitoringNetworksModel : BindableBase
    {
        private bool _isExpanded = false;
        private bool _isSelected;
        public ObservableCollection<TestMonitoringNodesModel> Nodes { get; set; } = new ObservableCollection<TestMonitoringNodesModel>();

        public TestMonitoringNetworksModel(INetwork model)
        {
            Model = model;
            // Node addresses are strings, so they sort by string comparison: "10" comes before
            // "2".
            foreach (var node in model.Nodes.OrderBy(n => n.Address))
            {
                Nodes.Add(new TestMonitoringNodesModel(node));
            }
        }
        public INetwork Model { get; set; }

        public string Name => Model.Name;

        public int Address => Model.Address;
        
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }
        
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}

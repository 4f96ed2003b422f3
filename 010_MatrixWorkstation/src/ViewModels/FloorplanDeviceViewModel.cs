/*
 * Wraps one device model for the floorplan and ties it to its node view model. The constructor
 * adds the new instance to that node's Devices list, so the node gathers its devices as they are
 * created.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class FloorplanDeviceViewModel : BindableBase
    {
        private string _name;

        public FloorplanDeviceViewModel(IDevice device, FloorplanNodeViewModel node, Color? defaultColor, bool hasLinkedMedia)
        {
            Model = device;
            Node = node;
            // The default color is kept only when there is no smoke control device; otherwise
            // DefaultColor stays null.
            if (Model?.SmokeControlDevice == null)
            {
                DefaultColor = defaultColor;
            }
            HasLinkedMedia = hasLinkedMedia;
            Node.Devices.Add(this);
        }

        public IDevice Model { get; }

        public string Key => Model.Key;

        public Color? DefaultColor { get; }

        public FloorplanNodeViewModel Node { get; }

        public string Name
        {
            get { return _name; }
            private set { SetProperty(ref _name, value); }
        }

        public ObservableCollection<FloorplanIconEventViewModel> Events { get; } = new ObservableCollection<FloorplanIconEventViewModel>();

        public bool HasLinkedMedia { get; }

        /// <summary>
        /// Name stays null until this is called, and the icon binding shows the icon's own caption
        /// until then.
        /// </summary>
        public void UpdateName(Matrix.Common.DeviceLabelFormat deviceIconLabelFormat)
        {
            Name = Model.ToString(deviceIconLabelFormat);
        }
    }
}

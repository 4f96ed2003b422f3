/*
 * Holds the display state of one floorplan icon. Placement, caption and links are fixed at
 * construction. Image, selection, visibility, caption visibility and smoke control data raise
 * change notifications, and the icon binding watches them to redraw the icon.
 */
using Prism.Mvvm;
using System.Windows;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class FloorplanIconViewModel : BindableBase
    {
        /// <summary>
        /// Icons and their captions start visible.
        /// </summary>
        private bool _isCaptionVisible = true;
        private bool _isSelected;
        private string _imagePath;
        private bool _isVisible = true;
        private FloorplanIconSmokeControlProperties _smokeControlProperties;

        public FloorplanIconViewModel(ScreenIcon model,
                                      FloorplanDeviceViewModel device,
                                      FloorplanNavigationScreenViewModel navigationScreen,
                                      bool hasLinkedMedia)
        {
            Id = model.Icon.Id;
            Caption = model.Icon.Caption;
            // The placement rectangle comes straight from the screen icon's X, Y, width and
            // height.
            Rectangle = new Rect(model.X, model.Y, model.Width, model.Height);
            Device = device;
            NavigationScreen = navigationScreen;
            HasLinkedMedia = hasLinkedMedia;
        }

        public int Id { get; }

        public string Caption { get; }

        public Rect Rectangle { get; }

        public bool HasLinkedMedia { get; }

        /// <summary>
        /// Device and NavigationScreen may be null; the binding checks each before use and draws
        /// the icon according to which one is set.
        /// </summary>
        public FloorplanDeviceViewModel Device { get; }

        public FloorplanNavigationScreenViewModel NavigationScreen { get; }

        public string ImagePath
        {
            get { return _imagePath; }
            set { SetProperty(ref _imagePath, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        public bool IsCaptionVisible
        {
            get { return _isCaptionVisible; }
            set { SetProperty(ref _isCaptionVisible, value); }
        }

        /// <summary>
        /// Assigning a snapshot equal to the current one raises no change, so the binding redraws
        /// only when something really differs.
        /// </summary>
        public FloorplanIconSmokeControlProperties SmokeControlProperties
        {
            get { return _smokeControlProperties; }
            set { SetProperty(ref _smokeControlProperties, value); }
        }
    }
}

/*
 * Holds a navigation screen's id, its area line color and a replaceable event. The icon binding
 * redraws when Event changes.
 */
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class FloorplanNavigationScreenViewModel : BindableBase
    {
        private FloorplanIconEventViewModel _event;

        public FloorplanNavigationScreenViewModel(IScreen screen, System.Windows.Media.Color? navAreaLineColor)
        {
            Id = screen.Id;
            NavAreaLineColor = navAreaLineColor;
        }

        public int Id { get; }

        public System.Windows.Media.Color? NavAreaLineColor { get; }

        public FloorplanIconEventViewModel Event
        {
            get { return _event; }
            // Setting the same reference again raises nothing.
            set { SetProperty(ref _event, value); }
        }
    }
}

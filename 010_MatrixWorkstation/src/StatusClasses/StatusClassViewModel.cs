/*
 * Presents one status class as a bindable tile. Its id, names and colour are copied once from the
 * monitor's holder. EventCount and HasUnacknowledgedEvents are pushed in later by
 * StatusClassesViewModel and raise change notifications. Its view command opens the matching event
 * view through the modular view when the permission allows it.
 */
using System.Windows.Input;
using System.Windows.Media;

using Prism.Commands;
using Prism.Mvvm;

using Matrix.Common;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.StatusClasses
{
    internal sealed class StatusClassViewModel : BindableBase
    {
        public StatusClassViewModel(StatusClassMonitor.StatusClass model, ModularView modularView, ViewPermission viewPermission)
        {
            Id = model.Id;
            Name = model.Name;
            EnglishName = model.EnglishName;
            Color = model.Color.ToColor();
            // HasUnacknowledgedEvents is not copied here, so it stays false until the first update
            // arrives.
            EventCount = model.EventCount;
            ModularView = modularView;
            ViewPermission = viewPermission;
            ViewCommand = new DelegateCommand(View);
        }

        private ModularView ModularView { get; }
        private ViewPermission ViewPermission { get; }

        public int Id { get; }
        public string Name { get; }
        public string EnglishName { get; }
        public Color Color { get; }

        public int EventCount
        {
            get { return _eventCount; }
            set { SetProperty(ref _eventCount, value); }
        }

        public bool HasUnacknowledgedEvents
        {
            get { return _hasUnacknowledgedEvents; }
            set { SetProperty(ref _hasUnacknowledgedEvents, value); }
        }

        public ICommand ViewCommand { get; }
        private void View()
        {
            // Without the open permission the command does nothing.
            if (ViewPermission.CanOpen)
            {
                string viewContentKey;
                // The advise panel opens the AdviseEvents view. Every other class uses a key built
                // from its id, so id 7 gives StatusClassEvents_7, and that key goes to
                // ModularView.AddOrShow.
                switch ((StatusClassId)Id)
                {
                    case StatusClassId.AdvisePanel:
                        viewContentKey = "AdviseEvents";
                        break;
                    default:
                        viewContentKey = $"StatusClassEvents_{Id}";
                        break;
                }

                ModularView.AddOrShow(viewContentKey);
            }
        }

        private int _eventCount;
        private bool _hasUnacknowledgedEvents;
    }
}

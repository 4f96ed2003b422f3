/*
 * Base for indicator view models, exposing a bindable IsActive flag that only subclasses can set.
 */
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal abstract class IndicatorViewModel : BindableBase
    {
        private bool _isActive;

        protected IndicatorViewModel()
        {
        }

        public bool IsActive
        {
            get => _isActive;
            protected set => SetProperty(ref _isActive, value);
        }
    }
}

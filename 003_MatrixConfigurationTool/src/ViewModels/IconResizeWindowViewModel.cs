/*
 * Backs an icon-resize window. While the window is visible, each change to Value is queued on a
 * throttle, which hands it to Application.Current.InvokeUiIdle to set the owner's selected icon
 * width. HideCommand clears IsVisible, which stops this forwarding, and Close only raises Exit.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class IconResizeWindowViewModel : BindableBase
    {
        private int _value;
        private bool _isVisible;

        public IconResizeWindowViewModel(ConfigurationToolWindowViewModel owner)
        {
            Owner = owner;
            ResizeThrottle = new ActionThrottle(500);
            HideCommand = new DelegateCommand(() => IsVisible = false);
        }

        public event EventHandler Exit;

        private ConfigurationToolWindowViewModel Owner { get; }

        private ActionThrottle ResizeThrottle { get; }

        public ICommand HideCommand { get; }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public int Value
        {
            get => _value;
            set
            {
                // Unchanged values and a hidden window queue nothing. The lambda reads _value when
                // it runs, so the width applied is the latest value, not the one set when it was
                // queued.
                if (SetProperty(ref _value, value) && IsVisible)
                    ResizeThrottle.AddAction(() => Application.Current.InvokeUiIdle(() => Owner.SetSelectedIconWidth(_value)));
            }
        }

        public void Close()
        {
            Exit?.Invoke(this, EventArgs.Empty);
        }
    }
}

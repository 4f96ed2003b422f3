/*
 * Shows a device popup next to a target rectangle on whichever screen contains that rectangle. It
 * tries the view model's preferred sides in order and falls back to the cursor position. The popup
 * is placed again on load and after every size change. A global mouse capture closes it when a
 * click lands outside its bounds. Every close path goes through a one-time Dispose, which unhooks
 * handlers, disposes the capture and raises CloseRequested before the window closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Matrix.Common;
using Matrix.Common.Interop;
using Matrix.Workstation.ViewModels;
using User32 = Matrix.Common.Interop.User32.NativeMethods;

namespace Matrix.Workstation.Views
{
  public sealed partial class DevicePopupWindow
  {
    /// <summary>
    /// Makes Dispose run only once, even when the view model's Closed event, ClosePopup and an
    /// outside click all happen.
    /// </summary>
    private bool _isDisposed;

    internal DevicePopupWindow(DevicePopupWindowViewModel viewModel)
    {
      DataContext = viewModel;
      viewModel.Closed += OnClosed;
      Loaded += OnLoaded;
      SizeChanged += OnSizeChanged;
      InitializeComponent();
    }

    private WindowsInputCapture WindowsInputCapture { get; } = new WindowsInputCapture();

    public event EventHandler CloseRequested;

    private void PositionWindow(Rect targetRect, IEnumerable<DevicePopupWindowViewModel.Position> positions)
    {
      var target = targetRect.ToWinForms();
      // Uses the first screen whose working area intersects the target, and the primary screen if
      // none does.
      var screen = Screen.AllScreens.FirstOrDefault(candidate => candidate.WorkingArea.IntersectsWith(target)) ?? Screen.PrimaryScreen;
      var workingArea = screen.WorkingArea.ToWpf();

      // The first side in the preference list that has enough room wins, and later sides are
      // ignored.
      foreach (var position in positions)
      {
        if (AnchorWindow(position, workingArea, targetRect))
        {
          return;
        }
      }

      // Fall back to placing the window at the cursor position
      var point = default(Matrix.Common.Interop.User32.Point);
      User32.GetCursorPos(out point);
      // The window flips above or left of the cursor when it would run past the working area. For
      // example, cursor Y 900, height 300 and bottom 1040 give Top 600.
      Top = point.Y + ActualHeight > workingArea.Bottom ? point.Y - ActualHeight : point.Y;
      Left = point.X + ActualWidth > workingArea.Right ? point.X - ActualWidth : point.X;
    }

    private bool AnchorWindow(DevicePopupWindowViewModel.Position position, Rect container, Rect target)
    {
      switch (position)
      {
        case DevicePopupWindowViewModel.Position.Bottom:
          // Needs the full height below the target and the full width inside the container. The
          // window is right-aligned with the target and clamped to the left edge. For example,
          // target right 150 and width 300 give left -150, which becomes container left 0.
          if (ActualHeight <= container.Bottom - target.Bottom && ActualWidth <= container.Width)
          {
            Top = target.Bottom;
            var left = target.Right - ActualWidth;
            Left = left < container.Left ? container.Left : left;
            return true;
          }

          break;
        case DevicePopupWindowViewModel.Position.Top:
          if (ActualHeight <= target.Top - container.Top && ActualWidth <= container.Width)
          {
            Top = target.Top - ActualHeight;
            var left = target.Right - ActualWidth;
            Left = left < container.Left ? container.Left : left;
            return true;
          }

          break;
        case DevicePopupWindowViewModel.Position.Left:
          // Side placement needs the full width on that side. The top starts level with the target
          // and moves up so the window doesn't pass the container's bottom.
          if (ActualWidth <= target.Left - container.Left && ActualHeight <= container.Height)
          {
            Left = target.Left - ActualWidth;
            var top = target.Top;
            Top = top + ActualHeight > container.Bottom ? container.Bottom - ActualHeight : top;
            return true;
          }

          break;
        case DevicePopupWindowViewModel.Position.Right:
          if (ActualWidth <= container.Right - target.Right && ActualHeight <= container.Height)
          {
            Left = target.Left + target.Width;
            var top = target.Top;
            Top = top + ActualHeight > container.Bottom ? container.Bottom - ActualHeight : top;
            return true;
          }

          break;
      }

      return false;
    }

    public void ClosePopup()
    {
      // Dispose runs before closing so that CloseRequested fires and handlers are unhooked while
      // the data context still holds the view model.
      Dispose();
      CloseWindow();
    }

    private void Dispose()
    {
      if (_isDisposed)
      {
        return;
      }

      _isDisposed = true;
      Loaded -= OnLoaded;
      SizeChanged -= OnSizeChanged;

      var viewModel = (DevicePopupWindowViewModel) DataContext;
      viewModel.Closed -= OnClosed;

      WindowsInputCapture.MouseDown -= OnMouseClick;
      WindowsInputCapture.Dispose();

      CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    private void CloseWindow()
    {
      Close();

      // Cleared after Close, because Dispose reads the view model from DataContext.
      DataContext = null;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      WindowsInputCapture.MouseDown += OnMouseClick;

      var viewModel = (DevicePopupWindowViewModel) DataContext;
      PositionWindow(viewModel.Rectangle, viewModel.PositionPreference);
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      var viewModel = (DevicePopupWindowViewModel) DataContext;
      PositionWindow(viewModel.Rectangle, viewModel.PositionPreference);
    }

    private void OnMouseClick(object sender, MouseEventArgs e)
    {
      // Boundaries of the window
      var rect = new Rect(Left, Top, ActualWidth, ActualHeight);

      // Check if the mouse is located outside of the window
      if (!rect.Contains(e.X, e.Y))
      {
        Dispose();
        // Dispose runs at once, but the close itself is deferred through InvokeUiIdle instead of
        // happening inside the capture's handler.
        System.Windows.Application.Current.InvokeUiIdle(CloseWindow);
      }
    }

    private void OnClosed(object sender, EventArgs e)
    {
      ClosePopup();
    }
  }
}

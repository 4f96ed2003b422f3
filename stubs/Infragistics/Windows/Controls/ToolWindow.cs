// Stand-in for Infragistics' ToolWindow (InfragisticsWPF4.v17.1): the members that the suite's
// floating pane window sets and reads. The stand-in floats no window of its own.
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Controls
{
    /// <summary>
    /// Content shown in a window of its own, above its owner.
    /// </summary>
    public class ToolWindow : ContentControl
    {
        public bool AllowMinimize { get; set; } = true;

        public bool ShowInTaskbar { get; set; }

        public WindowState WindowState { get; set; }

        /// <summary>
        /// Activates the window that holds the tool window.
        /// </summary>
        public void BringToFront()
        {
            Window.GetWindow(this)?.Activate();
        }

        /// <summary>
        /// The menu shown on a right click; null shows none.
        /// </summary>
        protected virtual ContextMenu CreateDefaultContextMenu(object originalSource)
        {
            return null;
        }
    }
}

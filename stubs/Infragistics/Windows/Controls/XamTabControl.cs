// Stand-in for Infragistics' XamTabControl (InfragisticsWPF4.v17.1): the tab control that the
// Workstation's panes name in XAML. It is a plain WPF TabControl.
using System.Windows.Controls;

namespace Infragistics.Windows.Controls
{
    /// <summary>
    /// A tab control.
    /// </summary>
    public class XamTabControl : TabControl
    {
    }
}

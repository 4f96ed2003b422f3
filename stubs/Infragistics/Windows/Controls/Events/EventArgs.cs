// Stand-in for the event arguments of Infragistics.Windows.Controls.Events (InfragisticsWPF4.v17.1)
// that the suite handles.
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Infragistics.Windows.Controls.Events
{
    /// <summary>
    /// A tab is about to close; Cancel keeps it open.
    /// </summary>
    public class TabClosingEventArgs : CancelEventArgs
    {
    }

    /// <summary>
    /// A command is about to run; Cancel stops it.
    /// </summary>
    public class ExecutingCommandEventArgs : RoutedEventArgs
    {
        public ExecutingCommandEventArgs(ICommand command)
        {
            Command = command;
        }

        public ICommand Command { get; }

        public bool Cancel { get; set; }
    }
}

/*
 * Filter entry for a column command set: it stores a row, a property name and a filter type,
 * always reports that it can execute, and on Execute passes those three values to the supplied
 * callback, which the pane sets to its ApplyFilter.
 */
using System;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class WalkTestFilterCommand : NamedCommand
    {
        private readonly Action<WalkTestEventViewModel, WalkTestFilterType, string> _action;

        public WalkTestFilterCommand(string name, WalkTestEventViewModel @event, WalkTestFilterType filterType, string propertyName, Action<WalkTestEventViewModel, WalkTestFilterType, string> action)
            : base(name)
        {
            this._action = action;
            this.Event = @event;
            this.FilterType = filterType;
            this.PropertyName = propertyName;
        }

        public WalkTestEventViewModel Event { get; }

        public string PropertyName { get; }

        public WalkTestFilterType FilterType { get; }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // The command parameter is ignored, and every input comes from construction.
            this._action(Event, this.FilterType, this.PropertyName);
        }
    }
}

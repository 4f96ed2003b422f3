/*
 * An enumerable source for an event list with paired Attach and Detach calls. It raises
 * EventUpdated for a single event and Updated for a whole-list change.
 */
using System;
using System.Collections.Generic;

namespace Matrix.Workstation.ViewModels
{
    internal interface IEventListEventSource : IEnumerable<IEvent>
    {
        void Detach();
        void Attach();

        event EventHandler<IEvent> EventUpdated;
        event EventHandler Updated;
    }
}

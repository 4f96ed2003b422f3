/*
 * Keeps a tree of screens that mirrors the cache's screen hierarchy below the home screen. For
 * each screen it also keeps a priority-sorted set of the active events whose devices have icons on
 * that screen or on any screen beneath it. The constructor loads the tree into ScreenMap, then
 * subscribes to single-event updates, full monitoring refreshes and the background-events display
 * setting. Each handler walks from an icon's screen up through its ancestors, adding or removing
 * the event. Whenever a screen's first (highest-priority) event changes, it raises Update and
 * publishes a ScreenTreeUpdateEvent. The three handlers lock on the instance, so their changes to
 * the sets never interleave.
 */
using Matrix.Workstation;
using Matrix.Common;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

namespace Matrix.Workstation
{
    internal sealed class ScreenTree : IDisposable
    {
        public event EventHandler<ScreenTreeUpdateEvent> Update;

        public ScreenTree
        (
            IMatrixDataCache matrixDataCache,
            IEventAggregator eventAggregator,
            WorkstationData workstationData
        )
        {
            MatrixDataCache = matrixDataCache;
            EventAggregator = eventAggregator;
            WorkstationData = workstationData;

            // Screens are loaded before the subscriptions are made, so an event that arrives
            // early always finds a complete ScreenMap.
            LoadScreens();

            // Event updates are observed on the publishing thread, while full monitoring refreshes
            // are marshalled to the UI thread; the handlers that change the screens' sets run one
            // at a time.
            Subscriptions = new List<IDisposable>
            {
                EventAggregator
                    .GetEvent<EventUpdateEvent>()
                    .Select(e => e.Event)
                    .Subscribe(OnEventUpdate),

                EventAggregator
                    .GetEvent<EventMonitoringUpdateEvent>()
                    .SubscribeUi(OnEventMonitoringUpdate)
            };

            // Removing the handler before adding it keeps this instance from holding a second
            // subscription to the setting's change event.
            WorkstationData.ShowBackgroundEventsOnNavigationIconValueChanged -= ShowBackgroundEventsOnNavigationIcon;
            WorkstationData.ShowBackgroundEventsOnNavigationIconValueChanged += ShowBackgroundEventsOnNavigationIcon;
        }

        private WorkstationData WorkstationData { get; }
        /// <summary>
        /// Filled once by LoadScreens and holds only screens reachable from the home screen, so
        /// events whose icons sit on other screens are ignored.
        /// </summary>
        private ConcurrentDictionary<Int32, Screen> ScreenMap { get; set; }
        private IMatrixDataCache MatrixDataCache { get; }
        private IEventAggregator EventAggregator { get; }
        private IEnumerable<IDisposable> Subscriptions { get; }

        public Screen RootScreen { get; private set; }
        public Screen SmokeControlScreen { get; private set; }

        public void Dispose()
        {
            Subscriptions.ForEach(s => s.Dispose());
        }

        /// <summary>
        /// Returns null when the key is not in ScreenMap; the callers in this class check for null
        /// before using the result.
        /// </summary>
        public Screen GetScreen(Int32 screenKey)
        {
            return ScreenMap.GetValueOrDefault(screenKey);
        }

        /// <summary>
        /// Runs when the background-events setting changes and re-applies it to each background
        /// event in the cache, working on a snapshot taken at the start. Off-normal, undeleted
        /// events are removed from every ancestor and re-added only while the setting is on, so
        /// switching the setting off strips them from the sets. Deleted or normal events are only
        /// removed. Update is raised for an ancestor only when its first event changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ShowBackgroundEventsOnNavigationIcon(Object sender, EventArgs args)
        {
            foreach (var backgroundEvent in MatrixDataCache.Events.Where(x => x.IsBackground).ToList())
            {
                foreach (var icon in backgroundEvent.Device.Icons.SelectMany(icon => icon.Screens).Select(si => si.Screen))
                {
                    var screen = GetScreen(icon.Id);

                    if (screen != null)
                    {
                        var existingEvent = screen.Events.FirstOrDefault(ev => ev.Key == backgroundEvent.Key);

                        if (!backgroundEvent.IsDeleted && backgroundEvent.IsOffnormal)
                        {
                            var screenAncestry = new List<Screen>();
                            PopulateScreenAncestry(screen, screenAncestry);

                            foreach (var ancestor in screenAncestry)
                            {
                                // Captured before the set changes, so the comparison below can
                                // detect a new top event.
                                var hp = ancestor.Events.FirstOrDefault();

                                if (existingEvent != null)
                                {
                                    ancestor.Events.Remove(existingEvent);
                                }

                                if (WorkstationData.ShowBackgroundEventsOnNavigationIcon)
                                {
                                    ancestor.Events.Add(backgroundEvent);
                                }

                                var newHighestPriority = ancestor.Events.FirstOrDefault();

                                if (hp != newHighestPriority)
                                {
                                    OnUpdate(new ScreenTreeUpdateEvent(ancestor.Id, newHighestPriority));
                                }
                            }
                        }
                        else
                        {
                            if (existingEvent != null)
                            {
                                if (backgroundEvent.IsDeleted || !backgroundEvent.IsOffnormal)
                                {
                                    var screenAncestry = new List<Screen>();
                                    PopulateScreenAncestry(screen, screenAncestry);

                                    foreach (var ancestor in screenAncestry)
                                    {
                                        var oldHighestPriority = ancestor.Events.FirstOrDefault();
                                        ancestor.Events.Remove(existingEvent);
                                        var newHighestPriority = ancestor.Events.FirstOrDefault();

                                        if (oldHighestPriority != newHighestPriority)
                                        {
                                            OnUpdate(new ScreenTreeUpdateEvent(ancestor.Id, newHighestPriority));
                                        }
                                    }
                                }
                            }
                        }
                    } 
                }
            }
        }

        /// <summary>
        /// Starts a fresh map and recursively adds the home screen's subtree, so RootScreen is the
        /// home screen.
        /// </summary>
        private void LoadScreens()
        {
            ScreenMap = new ConcurrentDictionary<Int32, Screen>();
            RootScreen = AddScreen(MatrixDataCache.GetScreen(DbScreen.HomeScreenId));
        }

        /// <summary>
        /// Depth-first: each screen enters the map before its children. A screen with no parent
        /// gets parent id 0. If an id repeats, TryAdd keeps the first screen in the map, while the
        /// later one still joins its parent's SubTree.
        /// </summary>
        private Screen AddScreen(IScreen dbScreen)
        {
            var screen = new Screen(dbScreen.Id, dbScreen.Name, dbScreen.Parent?.Id ?? 0);
            ScreenMap.TryAdd(screen.Id, screen);

            foreach (var child in dbScreen.Screens)
            {
                var subTree = AddScreen(child);

                if (subTree != null)
                {
                    screen.SubTree.Add(subTree);   
                }
            }

            return screen;
        }

        /// <summary>
        /// Adds the starting screen itself, then each parent in turn, and stops at the first parent
        /// id that is missing from ScreenMap. For screen 7 under screen 3 under the home screen,
        /// the list becomes 7, 3, home.
        /// </summary>
        private void PopulateScreenAncestry(Screen descendent, ICollection<Screen> ancestryList)
        {
            while (true)
            {
                ancestryList.Add(descendent);

                if (!descendent.ParentId.HasValue)
                {
                    break;
                }

                if (!ScreenMap.TryGetValue(descendent.ParentId.Value, out descendent))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Raises the local event before publishing on the aggregator; callers hold the instance
        /// lock, so subscribers to both run under it.
        /// </summary>
        private void OnUpdate(ScreenTreeUpdateEvent e)
        {
            Update?.Invoke(this, e);
            EventAggregator.Publish(e);
        }

        /// <summary>
        /// Applies one changed event. Events outside the main event list are ignored unless they
        /// are background events and the background setting is on. For each screen the device has
        /// an icon on, an off-normal undeleted event replaces any same-key copy in that screen's
        /// ancestors; otherwise an existing copy is removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnEventUpdate(IEvent e)
        {
            if (!e.IsInMainEventList && !(WorkstationData.ShowBackgroundEventsOnNavigationIcon && e.IsBackground))
            {
                return;
            }

            foreach (var icon in e.Device.Icons.SelectMany(icon => icon.Screens).Select(si => si.Screen))
            {
                var screen = GetScreen(icon.Id);
                if (screen != null)
                {
                    var existingEvent = screen.Events.FirstOrDefault(ev => ev.Key == e.Key);
                    if (!e.IsDeleted && e.IsOffnormal)
                    {
                        var screenAncestry = new List<Screen>();
                        PopulateScreenAncestry(screen, screenAncestry);

                        foreach (var ancestor in screenAncestry)
                        {
                            var oldHighestPriority = ancestor.Events.FirstOrDefault();

                            // The old entry is removed before the new one is added. The set orders
                            // by priority, acknowledgement and sequence, so a changed event would
                            // otherwise sit beside its stale copy, and a SortedSet refuses an item
                            // that compares equal to one already present.
                            if (existingEvent != null)
                            {
                                ancestor.Events.Remove(existingEvent);
                            }

                            ancestor.Events.Add(e);
                            var newHighestPriority = ancestor.Events.FirstOrDefault();

                            // Reference comparison: Update fires only when a different event
                            // object is now first, or when the set has become empty or non-empty.
                            if (oldHighestPriority != newHighestPriority)
                            {
                                OnUpdate(new ScreenTreeUpdateEvent(ancestor.Id, newHighestPriority));
                            }
                        }
                    }
                    else
                    {
                        if (existingEvent != null)
                        {
                            if (e.IsDeleted || !e.IsOffnormal)
                            {
                                var screenAncestry = new List<Screen>();
                                PopulateScreenAncestry(screen, screenAncestry);

                                foreach (var ancestor in screenAncestry)
                                {
                                    var oldHighestPriority = ancestor.Events.FirstOrDefault();
                                    ancestor.Events.Remove(existingEvent);
                                    var newHighestPriority = ancestor.Events.FirstOrDefault();

                                    if (oldHighestPriority != newHighestPriority)
                                    {
                                        OnUpdate(new ScreenTreeUpdateEvent(ancestor.Id, newHighestPriority));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every screen's set from a full event list. All sets are cleared, each
        /// qualifying event is added to its icon screens and their ancestors, and an update is then
        /// raised for every screen, unchanged ones included, with a null event where a set is
        /// empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnEventMonitoringUpdate(EventMonitoringUpdateEvent arg)
        {
            foreach (var screen in ScreenMap.Values)
            {
                screen.Events.Clear();
            }

            var screenAncestry = new List<Screen>();

            // This filter admits background events when they are shown on navigation icons.
            foreach (var e in arg.Events.Where(ee => ee.IsOffnormal && !ee.IsDeleted && (ee.IsInMainEventList || (WorkstationData.ShowBackgroundEventsOnNavigationIcon && ee.IsBackground))))
            {
                foreach (var icon in e.Device.Icons.SelectMany(icon => icon.Screens).Select(si => si.Screen))
                {
                    var screen = ScreenMap.GetValueOrDefault(icon.Id);
                    if (screen != null)
                    {
                        // The ancestry list is reused across icons, so it is cleared before each
                        // walk.
                        screenAncestry.Clear();
                        PopulateScreenAncestry(screen, screenAncestry);

                        foreach (var ancestor in screenAncestry)
                        {
                            ancestor.Events.Add(e);
                        }
                    }
                }
            }

            foreach (var screen in ScreenMap.Values)
            {
                OnUpdate(new ScreenTreeUpdateEvent(screen.Id, screen.Events.FirstOrDefault()));
            }
        }

        public sealed class Screen
        {
            public ICollection<Screen> SubTree { get; } = new List<Screen>();

            /// <summary>
            /// Sorted by EventPriorityAckStateComparer; FirstOrDefault yields the event the tree
            /// treats as highest priority, or null when the set is empty.
            /// </summary>
            public ICollection<IEvent> Events { get; } = new SortedSet<IEvent>(new EventPriorityAckStateComparer());

            public Screen(Int32 id, String name, Int32? parentId)
            {
                Id = id;
                Name = name;
                ParentId = parentId;
            }

            public Int32 Id { get; }
            /// <summary>
            /// AddScreen always passes a value here, using 0 for a parentless screen.
            /// </summary>
            public Int32? ParentId { get; }
            public String Name { get; }

            /// <summary>
            /// Orders by Priority ascending, then unacknowledged before acknowledged (false sorts
            /// before true), then by EventHelper.CompareSequences. For example, priority 1 sorts
            /// ahead of priority 3, and of two priority-2 events the unacknowledged one comes
            /// first. Nulls are ordered by Comparable.NullCompare.
            /// </summary>
            private sealed class EventPriorityAckStateComparer : IComparer<IEvent>, IComparer
            {
                public Int32 Compare(IEvent x, IEvent y)
                {
                    if (x == null || y == null)
                    {
                        return Comparable.NullCompare(x, y);
                    }

                    var c = x.Priority.CompareTo(y.Priority);
                    if (c == 0)
                    {
                        c = x.IsClientAcknowledged.CompareTo(y.IsClientAcknowledged);
                    }

                    if (c == 0)
                    {
                        return EventHelper.CompareSequences(x.SequenceNumber, y.SequenceNumber);
                    }

                    return c;
                }

                /// <summary>
                /// Non-generic entry for callers that use IComparer; it casts both arguments to
                /// Event and defers to the typed overload.
                /// </summary>
                Int32 IComparer.Compare(Object x, Object y)
                {
                    return Compare((Event)x, (Event)y);
                }
            }
        }
    }

    /// <summary>
    /// Message for one screen's new top event; HighestPriorityEvent is null when the screen has no
    /// events left.
    /// </summary>
    internal sealed class ScreenTreeUpdateEvent
    {
        public ScreenTreeUpdateEvent(Int32 screenId, IEvent highestPriorityEvent)
        {
            ScreenId = screenId;
            HighestPriorityEvent = highestPriorityEvent;
        }

        public Int32 ScreenId { get; }
        public IEvent HighestPriorityEvent { get; }
    }
}

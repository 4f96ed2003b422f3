/*
 * Models the floors and floor areas of a smoke-control layout. A Floor exposes up to five of its
 * areas, sorted by FloorAreaOrder, as separate bindable slots with visibility flags, and its
 * expansion state decides how many widgets each area shows. A FloorArea shows only its first
 * widget by default. It shows all of them when its floor is expanded and it has more than one
 * widget view model.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Ui;
using Matrix.Workstation.Users;
using Matrix.Workstation.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Matrix.Workstation.ViewModels
{
    /// <summary>
    /// Represents a single floor that has multiple floor areas
    /// </summary>
    internal sealed class Floor: Prism.Mvvm.BindableBase
    {
        public int FloorId { get; set; }
        public int FloorNmuber { get; set; }
        public string Description { get; set; }
        public bool IsFirst { get; set; }
        public bool IsLast { get; set; }

        /// <summary>
        /// Set from outside; CanExpand and IsExpanded use the areas' own counts instead.
        /// </summary>
        public int DeviceCount { get; set; }

        public int BuildingId { get; set; }

        public ObservableCollection<FloorArea> FloorAreas { get; set; }

        /// <summary>
        /// Area slots sort FloorAreas again on every read. Each Is*Visible flag checks the count
        /// first, so the index is always in range; with three areas, FourthArea and FifthArea
        /// return null.
        /// </summary>
        public FloorArea FirstArea
        {
            get
            {
                if (IsFirstAreaVisible)
                {
                    return FloorAreas.OrderBy(fa => fa.FloorAreaOrder).FirstOrDefault();                    
                }
                return null;
            }
        }

        public bool IsFirstAreaVisible
        {
            get
            {
                return FloorAreas?.Count > 0;
            }
        }

        public FloorArea SecondArea
        {
            get
            {
                if (IsSecondAreaVisible)
                {                   
                    return FloorAreas.OrderBy(fa => fa.FloorAreaOrder).ToArray()[1];
                }
                return null;
            }
        }

        public bool IsSecondAreaVisible
        {
            get
            {
                return FloorAreas?.Count > 1;
            }
        }

        public FloorArea ThirdArea
        {
            get
            {
                if (IsThirdAreaVisible)
                {                    
                    return FloorAreas.OrderBy(fa => fa.FloorAreaOrder).ToArray()[2];
                }
                return null;
            }
        }

        public bool IsThirdAreaVisible
        {
            get
            {
                return FloorAreas?.Count > 2;
            }
        }

        public FloorArea FourthArea
        {
            get
            {
                if (IsFourthAreaVisible)
                {                    
                    return FloorAreas.OrderBy(fa => fa.FloorAreaOrder).ToArray()[3];
                }
                return null;
            }
        }

        public bool IsFourthAreaVisible
        {
            get
            {
                return FloorAreas?.Count > 3;
            }
        }

        public FloorArea FifthArea
        {
            get
            {
                if (IsFifthAreaVisible)
                {                   
                    return FloorAreas.OrderBy(fa => fa.FloorAreaOrder).ToArray()[4];
                }
                return null;
            }
        }

        public bool IsFifthAreaVisible
        {
            get
            {
                return FloorAreas?.Count > 4;
            }
        }

        private bool _isExpanded;
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                SetProperty(ref _isExpanded, value);
                // Clearing VisibleWidgets makes each area's getter fall back to a one-widget
                // collection, which is what a collapsed floor shows.
                FloorAreas.ForEach(area => area.VisibleWidgets = null);

                if (value)
                {
                    FloorAreas.ForEach(area =>
                    {
                        if (area.DeviceCount > 1)
                        {
                            // Widgets are rebuilt from WidgetsViewModel only when the counts
                            // differ, wrapping each view model in a new SmokeControlWidget; with
                            // equal counts the existing controls are reused.
                            if (area.Widgets.Count != area.WidgetsViewModel.Count)
                            {
                                area.Widgets.Clear();
                                area.WidgetsViewModel.ForEach(wm => area.Widgets.Add(new SmokeControlWidget(wm)));
                            }

                            area.VisibleWidgets = area.Widgets;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// True when any area has more than one widget view model, the same test IsExpanded uses
        /// before showing all widgets.
        /// </summary>
        public bool CanExpand
        {
            get
            {
                return FloorAreas.Any(area => area.DeviceCount > 1);
            }
        }
    }

    /// <summary>
    /// Represents a single floor area that can display anywhere between 0 to multiple widgets
    /// </summary>
    internal sealed class FloorArea : Prism.Mvvm.BindableBase
    {
        public int FloorAreaId { get; set; }
        public FloorAreaTypes FloorAreaType { get; set; }
        public int FloorAreaOrder { get; set; }
        public Floor ParentFloor { get; set; }
        public ObservableCollection<SmokeControlWidget> Widgets { get; set; }
        public ObservableCollection<SmokeControlWidgetViewModel> WidgetsViewModel { get; set; }

        private ObservableCollection<SmokeControlWidget> _visibleWidgets;
        /// <summary>
        /// Null when there is no Widgets collection. Otherwise, after being cleared to null, it is
        /// rebuilt on the next read holding only the first widget, until a full list is assigned.
        /// </summary>
        public ObservableCollection<SmokeControlWidget> VisibleWidgets
        {
            get
            {
                if (Widgets == null)
                {
                    return null;
                }

                if (_visibleWidgets == null)
                {
                    _visibleWidgets = new ObservableCollection<SmokeControlWidget> { Widgets.FirstOrDefault() };
                }

                return _visibleWidgets;
            }
            set { SetProperty(ref _visibleWidgets, value); }
        }
        public string StairImage { get; set; }

        /// <summary>
        /// Counted from the view models rather than the built widgets, and 0 when none are set.
        /// </summary>
        public int DeviceCount { get { return WidgetsViewModel?.Count ?? 0; } }

        private bool _IsHavingTrouble;
        public bool IsHavingTrouble
        {
            get { return _IsHavingTrouble; }
            set { SetProperty(ref _IsHavingTrouble, value); }
        }
    }

}

/*
 * Keeps an icon decorator in step with a floorplan icon view model. Bind subscribes to change
 * events on the icon, its device, the device's node and events collection, and its navigation
 * screen, then runs a full refresh; Unbind removes the same handlers. Each handler maps a change
 * to the narrowest update, and that update reads the current state and pushes it to the decorator.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Matrix.Common;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class FloorplanIconViewModelBinding : IIconBinding
    {
        public FloorplanIconViewModelBinding(IMatrixFileSystem fileSystem, IconDecorator iconDecorator, FloorplanIconViewModel icon)
        {
            FileSystem = fileSystem;
            IconDecorator = iconDecorator;
            Icon = icon;
        }

        private IconDecorator IconDecorator { get; }

        private FloorplanIconViewModel Icon { get; }

        private IMatrixFileSystem FileSystem { get; }

        /// <summary>
        /// Pair each Bind with one Unbind; every Bind call adds the handlers again.
        /// </summary>
        public void Bind()
        {
            Icon.PropertyChanged += OnPropertyChanged;
            if (Icon.Device != null)
            {
                Icon.Device.PropertyChanged += OnDevicePropertyChanged;
                Icon.Device.Node.PropertyChanged += OnNodePropertyChanged;
                Icon.Device.Events.CollectionChanged += OnDeviceEventsCollectionChanged;
            }
            if (Icon.NavigationScreen != null)
            {
                Icon.NavigationScreen.PropertyChanged += OnNavigationScreenPropertyChanged;
            }
            // A null property name falls into the full-refresh case, so the decorator starts out
            // matching the view model.
            OnPropertyChanged(sender: null, e: null);
        }

        /// <summary>
        /// Device and NavigationScreen are get-only, so this detaches from the same objects Bind
        /// attached to.
        /// </summary>
        public void Unbind()
        {
            Icon.PropertyChanged -= OnPropertyChanged;
            if (Icon.Device != null)
            {
                Icon.Device.PropertyChanged -= OnDevicePropertyChanged;
                Icon.Device.Node.PropertyChanged -= OnNodePropertyChanged;
                Icon.Device.Events.CollectionChanged -= OnDeviceEventsCollectionChanged;
            }
            if (Icon.NavigationScreen != null)
            {
                Icon.NavigationScreen.PropertyChanged -= OnNavigationScreenPropertyChanged;
            }
        }

        private void OnPropertyChanged(object sender = null, PropertyChangedEventArgs e = null)
        {
            switch (e?.PropertyName)
            {
                case null:
                case "":
                    UpdateCaption();
                    UpdateLeftImage();
                    UpdateEventAndIsSelectedStyle();
                    IconDecorator.SetLineColor(Icon.NavigationScreen?.NavAreaLineColor);
                    IconDecorator.SetVisible(Icon.IsVisible);
                    break;

                case nameof(FloorplanIconViewModel.IsSelected):
                // A smoke control change goes through the style update, which also refreshes the
                // left image.
                case nameof(FloorplanIconViewModel.SmokeControlProperties):
                    UpdateEventAndIsSelectedStyle();
                    break;

                case nameof(FloorplanIconViewModel.ImagePath):
                    IconDecorator.SetImageFilePath(Icon.ImagePath);
                    break;

                case nameof(FloorplanIconViewModel.IsVisible):
                    IconDecorator.SetVisible(Icon.IsVisible);
                    break;

                case nameof(FloorplanIconViewModel.IsCaptionVisible):
                    UpdateCaption();
                    break;
            }
        }

        private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Name")
            {
                UpdateCaption();
            }
        }

        private void OnNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "HasControl")
            {
                UpdateLeftImage();
            }
        }

        private void OnNavigationScreenPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Event")
            {
                UpdateEventAndIsSelectedStyle();
            }
        }

        /// <summary>
        /// The first event in the list drives both the linked-media check in the left image and the
        /// style. Any add, remove or move therefore redraws both.
        /// </summary>
        private void OnDeviceEventsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateLeftImage();
            UpdateEventAndIsSelectedStyle();
        }

        private void UpdateCaption()
        {
            if (!Icon.IsCaptionVisible)
            {
                IconDecorator.SetCaption(string.Empty);
            }
            else
            {
                // Falls back to the icon's own caption while the device name is still null.
                IconDecorator.SetCaption(Icon.Device?.Name ?? Icon.Caption);
            }
        }

        private void UpdateLeftImage()
        {
            // Path stays null for an icon that has neither a device nor smoke control properties,
            // and then the decorator gets no left image.
            string path = null;
            if (Icon.Device != null)
            {
                // The resource name is built with AppendIf from node control and from linked media
                // on the icon, the device or its first event; .png is added below.
                path = string.Empty.AppendIf("NodeControl", () => Icon.Device.Node.HasControl)
                                   .AppendIf("LinkedMedia", () => Icon.HasLinkedMedia || Icon.Device.HasLinkedMedia || Icon.Device.Events.FirstOrDefault()?.HasLinkedMedia == true);
            }
            else if (Icon.SmokeControlProperties != null)
            {
                path = "SmokeControl".AppendIf("On", () => Icon.SmokeControlProperties.IsVerificationOn)
                                     .AppendIf("Off", () => Icon.SmokeControlProperties.IsVerificationOff);
            }
            IconDecorator.SetLeftImage(path != null ? FileSystem.GetImageResource(path + ".png") : null);
        }

        private void UpdateEventAndIsSelectedStyle()
        {
            // The device's first event wins. The navigation screen's event is used only when the
            // icon has no device or the device has no events.
            var @event = Icon.Device?.Events.FirstOrDefault() ?? Icon.NavigationScreen?.Event;

            // Blinking needs an event that is unacknowledged, in the main event list and
            // off-normal.
            var allowBlinking = @event != null && !@event.IsClientAcknowledged && @event.IsInMainEventList && @event.IsOffnormal;
            if (Icon.Device != null)
            {
                var deviceEventCount = Icon.Device.Events.Count;

                // Without an event the device's default color is used, which is null for smoke
                // control devices.
                Color? color = (@event?.Color) ?? Icon.Device?.DefaultColor;

                IconDecorator.SetOutline(@event?.Color);
                IconDecorator.SetBlinkOutline(allowBlinking);
              
                IconDecorator.SetExpandbox(@event != null && @event.IsOffnormal && @event.IsHighestPriority && @event.IsInMainEventList ? color : null);

                // Fill and tint swap on selection: a selected icon is filled with the color and
                // left untinted, and an unselected one is tinted.
                IconDecorator.SetFill(Icon.IsSelected ? color : null);

                // A single event shows no count, and larger counts are capped: 3 events show 3,
                // and 12 show 9.
                IconDecorator.SetInnerText(deviceEventCount > 1 ? Math.Min(deviceEventCount, 9).ToString(System.Globalization.CultureInfo.CurrentCulture) : string.Empty);
                IconDecorator.SetFooter1(@event?.Description);

                IconDecorator.SetTint(Icon.IsSelected ? null : color);
                IconDecorator.SetBlinkTint(allowBlinking);
            }
            // This branch runs after the device branch and overwrites its tint when both apply.
            if (Icon.NavigationScreen != null)
            {
                IconDecorator.SetTint(@event?.Color);
                IconDecorator.SetBlinkTint(allowBlinking);
            }

            if (Icon.SmokeControlProperties != null)
            {
                IconDecorator.SetFooter1(Icon.SmokeControlProperties.State);
                IconDecorator.SetFooter2(Icon.SmokeControlProperties.TroubleEvent?.Description);
                IconDecorator.SetTint(Icon.SmokeControlProperties.TroubleEvent?.Color);
                // Smoke control state also appears in the left image. It is rebuilt here because a
                // smoke control change reaches only this method.
                UpdateLeftImage();
            }
        }
    }
}

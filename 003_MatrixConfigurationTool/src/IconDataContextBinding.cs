/*
 * Creates floorplan icons for data-context objects and keeps each icon's look in step with its
 * object. Create either reuses an icon found by the object's restore id or builds one from the
 * proxy's creation parameters. It then lets the proxy write the object's properties onto the icon
 * through an IconDecorator. Objects that raise PropertyChanged stay subscribed until Unbind, and
 * every change reapplies all properties to that object's icon.
 */
using System.ComponentModel;
using System.Windows;
using Honeywell.Ldc.Ui;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    internal sealed class IconDataContextBinding
    {
        public IconDataContextBinding(FloorplanControl floorplanControl)
        {
            FloorplanControl     = floorplanControl;
            IconDataContextProxy = floorplanControl.IconDataContextProxy;
        }

        private FloorplanControl FloorplanControl { get; }

        private IIconDataContextProxy IconDataContextProxy { get; }

        public Icon Create(object dataContext, out bool hasLocation)
        {
            hasLocation = true;
            Icon icon   = null;
            if (dataContext is IRestorable restorable &&
                restorable.RestoreId != null)
            {
                // The restore id is used once; clearing it means a later Create for the same
                // object builds a new icon instead of fetching this one.
                icon                     = FloorplanControl.GetIconById((int)restorable.RestoreId);
                restorable.RestoreId     = null;
            }

            if (icon == null)
            {
                var creationParameters = IconDataContextProxy.GetCreationParameters(dataContext);
                if (creationParameters.Rectangle.IsEmpty)
                {   // If the icon data context is an unset Point
                    icon        = FloorplanControl.CreateIcon(creationParameters.Caption,
                                                              creationParameters.ImageFilePath);
                    // hasLocation false tells the caller the icon was made without a position.
                    hasLocation = false;
                }
                else
                {
                    icon = FloorplanControl.CreateIcon(creationParameters.Caption,
                                                       creationParameters.ImageFilePath,
                                                       creationParameters.Rectangle.X, creationParameters.Rectangle.Y,
                                                       creationParameters.Rectangle.Width, creationParameters.Rectangle.Height);
                }
            }

            IconDataContextProxy.SetProperties(new IconDecorator(icon), dataContext);

            if (dataContext is INotifyPropertyChanged notifyPropertyChanged)
            {
                // Each Create adds one subscription and each Unbind removes one, so the two calls
                // are paired per object.
                notifyPropertyChanged.PropertyChanged += OnDataContextPropertyChanged;
            }

            return icon;
        }

        public void Unbind(object dataContext)
        {
            if (dataContext is INotifyPropertyChanged notifyPropertyChanged)
            {
                notifyPropertyChanged.PropertyChanged -= OnDataContextPropertyChanged;
            }
        }

        private void OnDataContextPropertyChanged(object iconDataContext, PropertyChangedEventArgs e)
        {
            var icon = FloorplanControl.GetIcon(iconDataContext);
            // The lookup finds no icon once the object's icon has left the floorplan, and then the
            // change is ignored.
            if (icon != null)
            {
                IconDataContextProxy.SetProperties(new IconDecorator(icon), iconDataContext);
            }
        }
    }
}

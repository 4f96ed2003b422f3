/*
 * Extension method that builds the display label for a device. It starts from its node's label,
 * formatted by the same format, and adds either the device description or the device address.
 */
using System;
using System.Text;
using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
    static class DeviceExtensions
    {
        public static string ToString(this IDevice source, DeviceLabelFormat format)
        {
            var sb = new StringBuilder(source.Node.ToString(format));

            sb.Append(" ");

            // A description is chosen only when it is non-empty. If DeviceDescription is selected
            // but the description is empty, the next branch falls back to the address. Any
            // DeviceLabel other than the two listed adds nothing.
            if (format.DeviceLabel == DeviceDisplay.DeviceDescription && !string.IsNullOrEmpty(source.Description))
            {
                sb.Append(source.Description);
            }
            else if (format.DeviceLabel.In(DeviceDisplay.DeviceDescription, DeviceDisplay.DeviceNumber))
            {
                sb.Append(source.Address);
            }

            // Trim drops the separator when one side is empty. For example, an empty node part
            // plus an address gives a string that starts with a space, and Trim removes it.
            return sb.ToString().Trim();
        }
    }
}

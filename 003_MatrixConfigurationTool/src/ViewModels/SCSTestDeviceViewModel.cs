/*
 * Row data for one device choice in a start point. The parameterless form is a placeholder with
 * key 0 and the none-list text, and the other copies a stored device.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SCSTestDeviceViewModel
    {
        /// <summary>
        /// Settable, unlike the key and address, because the start point writes its chosen timeout
        /// back here.
        /// </summary>
        public int Timeout { get; set; }

        public SCSTestDeviceViewModel()
        {
            Address = MLStrings.NoneListItem;
        }

        public SCSTestDeviceViewModel(DbDevice device)
        {
            DeviceKey = device.DeviceKey;
            Address = device.Address;
            Timeout = device.SCSWeeklyTestTimeOut;
            
        }

        public int DeviceKey { get; }
        public string Address { get; }
    }
}

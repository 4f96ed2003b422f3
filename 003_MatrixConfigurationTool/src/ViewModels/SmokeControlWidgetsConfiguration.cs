/*
 * Copies one stored widget configuration into editable properties for the view, turning each
 * stored LED colour into a Color with ToColor. The header texts and the Switch4 visibility come
 * from the caller, not from the record. For the operation device type, the On, Off and Switch4 LED
 * fields are also copied into the Pressurize, Exhaust and Purge properties; for other types those
 * stay null.
 */
using System.Windows.Media;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// The editable texts and colours of the widgets of one smoke-control device type. For an
    /// operation the stored On/Off/Switch4 LED fields are shown as Pressurize/Exhaust/Purge.
    /// </summary>
    internal sealed class SmokeControlWidgetsConfiguration : BindableBase
    {
        /// <summary>
        /// IsSelected is the only property that raises a change notification.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// The header arguments come in the order 2, 3, 1; each is assigned to its own property.
        /// </summary>
        public SmokeControlWidgetsConfiguration(DbSmokeControlWidgetConfiguration config, IFileDialog fileDialog, bool isSwitch4Visible,
            string switch2HeaderText, string switch3HeaderText, string switch1HeaderText)
        {
            Id = config.Id;
            Description = config.Description;
            ResId = config.ResId;
            DeviceType = config.DeviceType;
            IsSwitch4Visible = isSwitch4Visible;
            Switch1HeaderText = switch1HeaderText;
            Switch2HeaderText = switch2HeaderText;
            Switch3HeaderText = switch3HeaderText;
            NormalLEDText = config.NormalLEDText;
            NormalLEDClr = config.NormalLEDColor.ToColor();
            FaultLEDText = config.FaultLEDText;
            FaultLEDClr = config.FaultLEDColor.ToColor();
            AutoButtonText = config.AutoButtonText;
            OnButtonText = config.OnButtonText;
            OffButtonText = config.OffButtonText;
            Switch4ButtonText = config.Switch4ButtonText;
            // Only the operation type shows its LEDs under the Pressurize, Exhaust and Purge
            // names.
            if (DeviceType == Common.Db.DeviceType.SmokeControl_Operation)
            {
                PressurizeLEDText = config.OnLEDText;
                PressurizeLEDClr = config.OnLEDColor.ToColor();
                ExhaustLEDText = config.OffLEDText;
                ExhaustLEDClr = config.OffLEDColor.ToColor();
                // Purge reads the Switch4 LED fields, so those fields are shown as Purge for an
                // operation.
                PurgeLEDText = config.Switch4LEDText;
                PurgeLEDClr = config.Switch4LEDColor.ToColor();
            }

            // Save writes the On/Off fields of every type, so an operation keeps them as stored.
            OnLEDText = config.OnLEDText;
            OnLEDClr = config.OnLEDColor.ToColor();
            OffLEDText = config.OffLEDText;
            OffLEDClr = config.OffLEDColor.ToColor();
        }

        public int Id { get; }

        public string Description { get; }

        public int ResId { get; }

        public int DeviceType { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// Set by the caller, not read from the configuration.
        /// </summary>
        public bool IsSwitch4Visible { get; }

        public string Switch1HeaderText { get; }

        public string Switch2HeaderText { get; }

        public string Switch3HeaderText { get; }

        public string OnLEDText { get; set; }

        public Color? OnLEDClr { get; set; }

        public string OffLEDText { get; set; }

        public Color? OffLEDClr { get; set; }

        public string NormalLEDText { get; set; }

        public Color? NormalLEDClr { get; set; }

        public string FaultLEDText { get; set; }

        public Color? FaultLEDClr { get; set; }

        /// <summary>
        /// Null unless the device type is an operation, because only that branch sets it.
        /// </summary>
        public string PressurizeLEDText { get; set; }

        public Color? PressurizeLEDClr { get; set; }

        public string ExhaustLEDText { get; set; }

        public Color? ExhaustLEDClr { get; set; }

        public string PurgeLEDText { get; set; }

        public Color? PurgeLEDClr { get; set; }

        public string AutoButtonText { get; set; }

        public string OnButtonText { get; set; }

        public string OffButtonText { get; set; }

        public string Switch4ButtonText { get; set; }
    }
}

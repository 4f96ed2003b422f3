/*
 * Loads the smoke-control widget configurations from the Matrix database and wraps each one in a
 * selectable list model. It lets the user edit the widgets, save every widget back, or restore one
 * selected widget to fixed defaults. Load fills WidgetsConfiguration, and Validate, Save and
 * RestoreDefault all read it afterwards. Whether a widget's DeviceType is SmokeControl_Operation
 * decides three things: its header texts, whether the fourth switch is visible, and which LED
 * fields are written. RestoreDefault writes the defaults to the database, then calls Refresh to
 * rebuild only that entry from the stored row.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using System.Windows.Input;
using System.Windows.Media;
using Honeywell.Ldc.Ui;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SmokeControlWidgetsConfigurationViewModel : BindableBase
    {
        /// <summary>
        /// Backing field for the selectable widget list; it stays null until Load runs, so
        /// IsSelected, Validate's loop, Save's loop and RestoreDefault all depend on Load having
        /// been called first.
        /// </summary>
        SingleSelectionViewModel<SmokeControlWidgetsConfiguration> _WidgetsConfiguration;
        /// <summary>
        /// Scratch values set per widget inside Load and Refresh and then passed to the
        /// SmokeControlWidgetsConfiguration constructor; they hold only the values for the last
        /// widget processed.
        /// </summary>
        bool IsSwitch4Visible;
        string Switch2ButtonText = string.Empty;
        string Switch3ButtonText = string.Empty;
        string Switch2HeaderText = string.Empty;
        string Switch3HeaderText = string.Empty;
        string Switch1HeaderText = string.Empty;
        /// <summary>
        /// Only stores the services and creates the commands; no data is read until LoadCommand
        /// runs.
        /// </summary>
        public SmokeControlWidgetsConfigurationViewModel(IDataStore dataStore, IDialogService dialogService, IFileDialog fileDialogService)
        {
            DialogService = dialogService;
            FileDialogService = fileDialogService;
            DataStore = dataStore;
            LoadCommand = new DelegateCommand(Load);
            SaveCommand = new DelegateCancelCommand(Save);
            RestoreDefaultsCommand = new DelegateCommand(RestoreDefault);
        }

        public SingleSelectionViewModel<SmokeControlWidgetsConfiguration> WidgetsConfiguration
        {
            get
            {
                return _WidgetsConfiguration;
            }
            set
            {
                SetProperty(ref _WidgetsConfiguration, value);
            }
        }

        private IDataStore DataStore { get; }

        private IFileDialog FileDialogService { get; }

        private IDialogService DialogService { get; }

        public ICommand LoadCommand { get; }

        public ICancelCommand SaveCommand { get; }

        public bool IsSelected
        {
            // True when the list has any entry at all, not when an entry is selected;
            // OnCollectionChanged re-raises this whenever the list's selection callback fires.
            get { return WidgetsConfiguration.Values.Any(); }
        }

        public ICommand RestoreDefaultsCommand { get; }

        /// <summary>
        /// When greater than zero, Load selects the widget with this Id instead of the first one;
        /// RestoreDefault sets it to the widget it just rewrote.
        /// </summary>
        public int WidgetConfigurationID { get; set; }

        /// <summary>
        /// Rebuilds the list after a single widget has been rewritten in the database. Only the
        /// entry whose Id matches configId is recreated from a freshly read database row. Every
        /// other entry keeps its existing object, so their unsaved edits survive. The new selection
        /// model then selects the rebuilt entry. Nothing happens when the list is empty.
        /// </summary>
        private void Refresh(int configId)
        {
            if(WidgetsConfiguration.Values.Count > 0)
            {
                List<SmokeControlWidgetsConfiguration> smokeCtrlWidgetsList = new List<SmokeControlWidgetsConfiguration>();
                foreach (SmokeControlWidgetsConfiguration smokeControlWidget in WidgetsConfiguration.Values)
                {
                    if (smokeControlWidget.Id == configId)
                    {
                        // Rereads the stored row so the rebuilt entry shows exactly what
                        // RestoreDefault wrote.
                        var config = DataStore.MatrixDb.GetSmokeControlWidgetConfigurationList()
                            .FirstOrDefault(x => x.Id == configId);
                        // Same header choice as in Load: Operation widgets get the Switch1–3
                        // headers and a visible fourth switch, while all other types get the
                        // Auto/On/Off headers.
                        if (config.DeviceType == DeviceType.SmokeControl_Operation)
                        {
                            IsSwitch4Visible = true;
                            Switch2HeaderText = Matrix.Common.MLStrings.Switch2HeaderText;
                            Switch3HeaderText = Matrix.Common.MLStrings.Switch3HeaderText;
                            Switch1HeaderText = Matrix.Common.MLStrings.Switch1HeaderText;
                        }
                        else
                        {
                            IsSwitch4Visible = false;
                            Switch2HeaderText = Matrix.Common.MLStrings.OnHeaderText;
                            Switch3HeaderText = Matrix.Common.MLStrings.OffHeaderText;
                            Switch1HeaderText = Matrix.Common.MLStrings.AutoHeaderText;
                        }
                        smokeCtrlWidgetsList.Add(new SmokeControlWidgetsConfiguration(config, FileDialogService, IsSwitch4Visible, Switch2HeaderText, Switch3HeaderText, Switch1HeaderText));
                    }
                    else
                    {
                        smokeCtrlWidgetsList.Add(smokeControlWidget);
                    }
                }

                // Replacing the whole selection model raises a property change for
                // WidgetsConfiguration, so bindings pick up the new list.
                WidgetsConfiguration = new SingleSelectionViewModel<SmokeControlWidgetsConfiguration>(
                        smokeCtrlWidgetsList.FirstOrDefault(x => x.Id == configId),
                        smokeCtrlWidgetsList,
                        OnCollectionChanged);
            }
        }

        /// <summary>
        /// Reads every stored widget configuration and wraps each one with its header texts and
        /// fourth-switch visibility. The result replaces WidgetsConfiguration with
        /// OnCollectionChanged as the selection callback.
        /// </summary>
        private void Load()
        {
            List<SmokeControlWidgetsConfiguration> smokeCtrlWidgetsList = new List<SmokeControlWidgetsConfiguration>();
            foreach (var config in DataStore.MatrixDb.GetSmokeControlWidgetConfigurationList())
            {
                if(config.DeviceType == DeviceType.SmokeControl_Operation)
                {
                    IsSwitch4Visible = true;
                    Switch2HeaderText = Matrix.Common.MLStrings.Switch2HeaderText;
                    Switch3HeaderText = Matrix.Common.MLStrings.Switch3HeaderText;
                    Switch1HeaderText = Matrix.Common.MLStrings.Switch1HeaderText;
                }
                else
                {
                    IsSwitch4Visible = false;
                    Switch2HeaderText = Matrix.Common.MLStrings.OnHeaderText;
                    Switch3HeaderText = Matrix.Common.MLStrings.OffHeaderText;
                    Switch1HeaderText = Matrix.Common.MLStrings.AutoHeaderText;
                }
                smokeCtrlWidgetsList.Add(new SmokeControlWidgetsConfiguration(config, FileDialogService, IsSwitch4Visible, Switch2HeaderText, Switch3HeaderText, Switch1HeaderText));
            }

            // For example, if WidgetConfigurationID is 7, the widget with Id 7 is selected; if no
            // widget has that Id, FirstOrDefault passes null as the selection.
            if (WidgetConfigurationID > 0)
            {
                WidgetsConfiguration = new SingleSelectionViewModel<SmokeControlWidgetsConfiguration>(
                        smokeCtrlWidgetsList.FirstOrDefault(x => x.Id == WidgetConfigurationID),
                        smokeCtrlWidgetsList,
                        OnCollectionChanged);
            }
            else
            {
                WidgetsConfiguration = new SingleSelectionViewModel<SmokeControlWidgetsConfiguration>(
                        smokeCtrlWidgetsList.FirstOrDefault(),
                        smokeCtrlWidgetsList,
                        OnCollectionChanged);
            }
        }

        private void OnCollectionChanged()
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(IsSelected)));
        }

        /// <summary>
        /// Fails when nothing is loaded or when any widget has a blank required text.
        /// Switch4ButtonText counts as required only for Operation widgets, because other types
        /// hide the fourth switch.
        /// </summary>
        private bool Validate()
        {
            if (WidgetsConfiguration == null || WidgetsConfiguration.Values.Count == 0)
            {
                return false;
            }

            return !WidgetsConfiguration.Values.Any(x => string.IsNullOrWhiteSpace(x.AutoButtonText)
            || string.IsNullOrWhiteSpace(x.FaultLEDText) || string.IsNullOrWhiteSpace(x.NormalLEDText)
            || string.IsNullOrWhiteSpace(x.OffButtonText) || string.IsNullOrWhiteSpace(x.OffLEDText)
            || string.IsNullOrWhiteSpace(x.OnButtonText) || string.IsNullOrWhiteSpace(x.OnLEDText)
            || (x.DeviceType == DeviceType.SmokeControl_Operation && string.IsNullOrWhiteSpace(x.Switch4ButtonText)));
        }

        /// <summary>
        /// Rejects the whole save with a message if any widget fails validation, so no widget is
        /// written in that case. Otherwise each widget is converted to a database record and
        /// written one by one.
        /// </summary>
        private bool Save(bool ignoreIsRequired)
        {

            if (!Validate())
            {
                DialogService.OpenMessage(Matrix.Common.MLStrings.WidgetTextRequired, "");
                return false;
            }

            foreach (var widgetConfig in WidgetsConfiguration.Values)
            {
                DbSmokeControlWidgetConfiguration widget =
                    new DbSmokeControlWidgetConfiguration
                    {
                        Id = widgetConfig.Id,
                        Description = widgetConfig.Description,
                        ResId = widgetConfig.ResId,
                        DeviceType = widgetConfig.DeviceType,
                        OnLEDText = widgetConfig.OnLEDText,
                        OnLEDColor = widgetConfig.OnLEDClr.Value.ToWin32(),
                        OffLEDText = widgetConfig.OffLEDText,
                        OffLEDColor = widgetConfig.OffLEDClr.Value.ToWin32(),
                        NormalLEDText = widgetConfig.NormalLEDText,
                        NormalLEDColor = widgetConfig.NormalLEDClr.Value.ToWin32(),
                        FaultLEDText = widgetConfig.FaultLEDText,
                        FaultLEDColor = widgetConfig.FaultLEDClr.Value.ToWin32(),
                        AutoButtonText = widgetConfig.AutoButtonText,
                        OnButtonText = widgetConfig.OnButtonText,
                        OffButtonText = widgetConfig.OffButtonText,
                        Switch4ButtonText = widgetConfig.Switch4ButtonText
                    };
                // Operation widgets reuse the On and Off LED slots for their Pressurize and
                // Exhaust values, and fill the Switch4 LED from the Purge values. Other types get
                // an empty Switch4 LED with colour 0.
                if (widget.DeviceType == DeviceType.SmokeControl_Operation)
                {
                    widget.OnLEDText = widgetConfig.PressurizeLEDText;
                    widget.OnLEDColor = widgetConfig.PressurizeLEDClr.Value.ToWin32();
                    widget.OffLEDText = widgetConfig.ExhaustLEDText;
                    widget.OffLEDColor = widgetConfig.ExhaustLEDClr.Value.ToWin32();
                    widget.Switch4LEDText = widgetConfig.PurgeLEDText;
                    widget.Switch4LEDColor = widgetConfig.PurgeLEDClr.Value.ToWin32();
                }
                else
                {
                    widget.Switch4LEDColor = 0;
                    widget.Switch4LEDText = string.Empty;
                }
                DataStore.MatrixDb.WriteSmokeControlWidgetConfiguration(ref widget);
            }

            return true;
        }


        /// <summary>
        /// Resets only the widget whose IsSelected is set, and does nothing if none is. The fixed
        /// defaults are written straight to the database, bypassing Validate, and Refresh then
        /// reloads that entry.
        /// </summary>
        private void RestoreDefault()
        {
            //Restore default
            SmokeControlWidgetsConfiguration widgetConfig = WidgetsConfiguration.Values.FirstOrDefault(x => x.IsSelected);
            if (widgetConfig == null)
            {
                return;
            }
            DbSmokeControlWidgetConfiguration widget =
                new DbSmokeControlWidgetConfiguration
                {
                    Id = widgetConfig.Id,
                    Description = widgetConfig.Description,
                    ResId = widgetConfig.ResId,
                    DeviceType = widgetConfig.DeviceType,
                    OnLEDColor = 2546062,
                    OffLEDColor = 1183732,
                    NormalLEDColor = 16777215,    //#ffffff
                    FaultLEDColor = 834559,
                    NormalLEDText = "NORMAL",
                    FaultLEDText = "FAULT",
                    AutoButtonText = "Auto",
                    OnLEDText = widgetConfig.DeviceType == DeviceType.SmokeControl_Damper ? "OPEN" : "ON",
                    OffLEDText = widgetConfig.DeviceType == DeviceType.SmokeControl_Damper ? "CLOSE" : "OFF",
                    OnButtonText = GetSwitch2ButtonText(widgetConfig.DeviceType),
                    OffButtonText = GetSwitch3ButtonText(widgetConfig.DeviceType),
                    Switch4ButtonText = widgetConfig.DeviceType == DeviceType.SmokeControl_Operation ? "Purge" : string.Empty
                };
            // Operation widgets get PRESSURIZE/EXHAUST/PURGE LED texts, with one shared colour
            // value for all three.
            if (widget.DeviceType == DeviceType.SmokeControl_Operation)
            {
                widget.OnLEDText = "PRESSURIZE";
                widget.OnLEDColor = 2546062;
                widget.OffLEDText = "EXHAUST";
                widget.OffLEDColor = 2546062;
                widget.Switch4LEDText = "PURGE";
                widget.Switch4LEDColor = 2546062;
            }
            else
            {
                widget.Switch4LEDColor = 0;
                widget.Switch4LEDText = string.Empty;
            }

            DataStore.MatrixDb.WriteSmokeControlWidgetConfiguration(ref widget);
            WidgetConfigurationID = widget.Id;
            // Refresh runs after the write so the rebuilt entry is read back with the restored
            // values.
            Refresh(widgetConfig.Id);
        }

        /// <summary>
        /// Maps Fan to "Switch On", Damper to "Open" and Operation to "Pressurize". The result is
        /// also kept in Switch2ButtonText.
        /// </summary>
        private string GetSwitch2ButtonText(int deviceType)
        {
            if (DeviceType.SmokeControl_Fan == deviceType)
            {
                Switch2ButtonText = "Switch On";
            }
            else if (DeviceType.SmokeControl_Damper == deviceType)
            {
                Switch2ButtonText = "Open";
            }
            else if (DeviceType.SmokeControl_Operation == deviceType)
            {
                Switch2ButtonText = "Pressurize";
            }

            return Switch2ButtonText;
        }

        /// <summary>
        /// Counterpart of GetSwitch2ButtonText for the third switch: Fan gives "Switch Off", Damper
        /// gives "Close" and Operation gives "Exhaust".
        /// </summary>
        private string GetSwitch3ButtonText(int deviceType)
        {
            if (DeviceType.SmokeControl_Fan == deviceType)
            {
                Switch3ButtonText = "Switch Off";
            }
            else if (DeviceType.SmokeControl_Damper == deviceType)
            {
                Switch3ButtonText = "Close";
            }
            else if (DeviceType.SmokeControl_Operation == deviceType)
            {
                Switch3ButtonText = "Exhaust";
            }

            return Switch3ButtonText;
        }
    }
}

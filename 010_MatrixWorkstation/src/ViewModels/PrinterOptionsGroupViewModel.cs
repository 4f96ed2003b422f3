/*
 * Edits the single event-printer setting: whether it is enabled, its monitoring profile and its
 * output format. It is filled from WorkstationData and saved back with SavePrinter. Setting
 * OutputFormat also regenerates a sample preview with the printer formatter.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Workstation.Client;
using Matrix.Common;

using Matrix.Common.Db;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class PrinterOptionsGroupViewModel : OptionsGroupViewModel
    {
        private bool _enabled;
        private OptionsMonitoringProfileViewModel _monitoringProfile;
        private OutputFormatViewModel _outputFormat;
        private string _sampleText;

        private PrinterTextOutputFormatter OutputFormatter { get; } = new PrinterTextOutputFormatter();

        public ObservableCollection<OptionsMonitoringProfileViewModel> MonitoringProfileOptions { get; } = new ObservableCollection<OptionsMonitoringProfileViewModel>();
        public ObservableCollection<OutputFormatViewModel> OutputFormatOptions { get; } = new ObservableCollection<OutputFormatViewModel>();

        public PrinterOptionsGroupViewModel(IDialogService dialogService, IMatrixDataCache matrixDataCache, WorkstationData workstationData) : base(dialogService)
        {
            WorkstationData = workstationData;
            MatrixDataCache = matrixDataCache;
        }

        private WorkstationData WorkstationData { get; }
        private IMatrixDataCache MatrixDataCache { get; }

        public bool Enabled
        {
            get => _enabled;
            set => Change(ref _enabled, value);
        }

        public OptionsMonitoringProfileViewModel MonitoringProfile
        {
            get => _monitoringProfile;
            set => Change(ref _monitoringProfile, value);
        }

        public OutputFormatViewModel OutputFormat
        {
            get => _outputFormat;
            set
            {
                // The preview is rebuilt on every assignment, including the one made during
                // LoadData, so the first preview appears as soon as data loads.
                Change(ref _outputFormat, value);
                var format = WorkstationData.GetOutputFormat(value?.Name);
                SampleText = format != null ? OutputFormatter.Generate(GetSampleFieldOutput(format), format) : string.Empty;
            }
        }

        public string SampleText
        {
            get => _sampleText;
            set => SetProperty(ref _sampleText, value);
        }

        public override string Header => "Event Printer".Translate();
        protected override string SaveMessage => "Save changes to Printers?".Translate();

        protected override void LoadData()
        {
            MonitoringProfileOptions.Clear();
            MonitoringProfileOptions.AddRange(MatrixDataCache.MonitoringProfiles
                .Select(mp => new OptionsMonitoringProfileViewModel(mp)));

            OutputFormatOptions.Clear();
            foreach (var outputFormat in WorkstationData.OutputFormats)
            {
                var vm = new OutputFormatViewModel(outputFormat.Name);
                OutputFormatOptions.Add(vm);
            }

            // When no printer is stored, a new Printer stands in for it, built from the first
            // profile id (0 if there are no profiles) and the first format name (null if there are
            // no formats).
            var printer = WorkstationData.EventPrinter ?? new Printer(true,
             MonitoringProfileOptions.FirstOrDefault()?.Id ?? 0,
             OutputFormatOptions.FirstOrDefault()?.Name);

            Enabled = !printer.Disabled;
            // An unknown profile key falls back to the monitor-all profile; if that is missing
            // too, MonitoringProfile stays null and SaveData refuses to save.
            MonitoringProfile = MonitoringProfileOptions.FirstOrDefault(mp => mp.Id == printer.MonitoringProfileKey)
                                ?? MonitoringProfileOptions.FirstOrDefault(x => x.Id == DbMonitoringProfile.MonitorAllProfileKey);
            // An unknown format name falls back to the first format; OutputFormat is null only
            // when no formats exist.
            OutputFormat = OutputFormatOptions.FirstOrDefault(of => of.Name == printer.OutputFormatName) ?? OutputFormatOptions.FirstOrDefault();
        }

        protected override bool SaveData()
        {
            if (MonitoringProfile == null)
            {
                DialogService.OpenMessage("Monitoring Profile required.".Translate(), Header);
                return false;
            }

            if (OutputFormat == null)
            {
                DialogService.OpenMessage("Output Format required.".Translate(), Header);
                return false;
            }

            // Enabled is stored inverted as the printer's disabled flag.
            WorkstationData.SavePrinter(!Enabled, MonitoringProfile.Id, OutputFormat.Name);

            return true;
        }
    }
}

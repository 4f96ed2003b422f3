/*
 * Loads the TAP pager list and modem settings from WorkstationData into editable view models, lets
 * the user add, remove and select pagers, and validates and writes everything back. LoadData first
 * fills the shared option lists: 24 hourly time slots, monitoring profiles and output formats.
 * Each pager then points at entries in those lists, so the lists must be filled before the pagers
 * are built. Selecting a pager refreshes RemoveCommand and regenerates a sample preview in that
 * pager's output format. SaveData checks each pager, then the mass-notification limit, then name
 * uniqueness, and only then calls SavePagers and SaveTapModem.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using Matrix.Workstation.TextPaging;
using Matrix.Common;

using Matrix.Common.Db;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class PagerOptionsGroupViewModel : OptionsGroupViewModel
    {
        /// <summary>
        /// Selected pager. It is null when the list is empty or right after a removal.
        /// </summary>
        private PagerViewModel _currentPager;

        /// <summary>
        /// Modem settings are nullable so the bound fields can be blank; SaveData turns any null
        /// into 0 with GetValueOrDefault.
        /// </summary>
        private int? _dialingDelay;
        private int? _retryDelay;
        private int? _retryCount;
        private int? _timeOut;

        private string _sampleText;

        /// <summary>
        /// Renders the sample field output for the selected pager's format into SampleText.
        /// </summary>
        private TextOutputFormatter OutputFormatter { get; } = new OutputFormatter();

        public ObservableCollection<TimeOptionViewModel> TimeOptions { get; } = new ObservableCollection<TimeOptionViewModel>();
        public ObservableCollection<OptionsMonitoringProfileViewModel> MonitoringProfileOptions { get; } = new ObservableCollection<OptionsMonitoringProfileViewModel>();
        public ObservableCollection<OutputFormatViewModel> OutputFormatOptions { get; } = new ObservableCollection<OutputFormatViewModel>();
        public ObservableCollection<PagerViewModel> Pagers { get; } = new ObservableCollection<PagerViewModel>();

        public PagerOptionsGroupViewModel(IDialogService dialogService, IMatrixDataCache matrixDataCache, WorkstationData workstationData)
            : base(dialogService)
        {
            AddCommand = new DelegateCommand(Add);
            // Remove is enabled only while a pager is selected; the CurrentPager setter raises
            // CanExecuteChanged so the button follows the selection.
            RemoveCommand = new DelegateCommand(Remove, () => CurrentPager != null);
            WorkstationData = workstationData;
            MatrixDataCache = matrixDataCache;
        }

        private WorkstationData WorkstationData { get; }
        private IMatrixDataCache MatrixDataCache { get; }

        public PagerViewModel CurrentPager
        {
            get => _currentPager;
            set
            {
                SetProperty(ref _currentPager, value);
                RemoveCommand.RaiseCanExecuteChanged();
                // The format is looked up by the selected pager's format name; when no format
                // comes back, the preview is set to an empty string instead of being generated.
                var format = WorkstationData.GetOutputFormat(value?.OutputFormat?.Name);
                SampleText = format != null ? OutputFormatter.Generate(GetSampleFieldOutput(format), format) : string.Empty;
            }
        }

        public int? DialingDelay
        {
            get => _dialingDelay;
            set => Change(ref _dialingDelay, value);
        }

        public int? RetryDelay
        {
            get => _retryDelay;
            set => Change(ref _retryDelay, value);
        }

        public int? RetryCount
        {
            get => _retryCount;
            set => Change(ref _retryCount, value);
        }

        public int? TimeOut
        {
            get => _timeOut;
            set => Change(ref _timeOut, value);
        }

        public string SampleText
        {
            get => _sampleText;
            set => SetProperty(ref _sampleText, value);
        }

        public DelegateCommand AddCommand { get; }
        public DelegateCommand RemoveCommand { get; }

        public override string Header => "Pager/Modem".Translate();
        protected override string SaveMessage => "Save changes to Pager/Modem?".Translate();

        /// <summary>
        /// Repeats the setter's preview computation for the current selection without reassigning
        /// CurrentPager.
        /// </summary>
        public void UpdateSampleText()
        {
            var format = WorkstationData.GetOutputFormat(CurrentPager?.OutputFormat?.Name);
            SampleText = format != null ? OutputFormatter.Generate(GetSampleFieldOutput(format), format) : string.Empty;
        }

        protected override void LoadData()
        {
            TimeOptions.Clear();
            // Builds one option per hour, 0 to 23. Each label is that hour on a fixed date,
            // formatted as a short time in the current culture, e.g. hour 13 gives "1:00 PM" under
            // en-US.
            for (var i = 0; i < 24; i++)
            {
                TimeOptions.Add(new TimeOptionViewModel(i, new DateTime(1, 1, 1, i, 0, 0).ToShortTimeString()));
            }

            MonitoringProfileOptions.Clear();
            MonitoringProfileOptions.AddRange(MatrixDataCache.MonitoringProfiles.Select(mp => new OptionsMonitoringProfileViewModel(mp)));

            OutputFormatOptions.Clear();
            OutputFormatOptions.AddRange(WorkstationData.OutputFormats.Select(of => new OutputFormatViewModel(of.Name)));

            Pagers.Clear();
            // Disabled is stored inverted, so each pager's Enabled flag is its negation.
            foreach (var pager in WorkstationData.TapPagers)
            {
                Pagers.Add(new PagerViewModel(this)
                {
                    AllDay = pager.AllDay,
                    Enabled = !pager.Disabled,
                    MonitoringProfile = MonitoringProfileOptions.FirstOrDefault(o => o.Id == pager.MonitoringProfileKey)
                        ?? MonitoringProfileOptions.FirstOrDefault(x => x.Id == DbMonitoringProfile.MonitorAllProfileKey),
                    Name = pager.Name,
                    Phone = pager.PhoneNumber,
                    Pin = pager.Pin,
                    StartTime = pager.StartTime.HasValue ? TimeOptions.FirstOrDefault(o => o.Hour == pager.StartTime.Value.Hour) : null,
                    StopTime = pager.EndTime.HasValue ? TimeOptions.FirstOrDefault(o => o.Hour == pager.EndTime.Value.Hour) : null,
                    OutputFormat = OutputFormatOptions.FirstOrDefault(o => o.Name == pager.OutputFormatName)
                });
            }
            // Assigning the selection here also generates the first preview; with no pagers it
            // clears the preview instead.
            CurrentPager = Pagers.FirstOrDefault();

            // When no modem record exists, a modem built from fixed default values supplies the
            // four settings.
            var modem = WorkstationData.TapPagerModem ?? new TapPagerModem(10, 10, 2, 90);
            DialingDelay = modem.DialingDelay;
            RetryDelay = modem.RetryDelay;
            RetryCount = modem.RetryCount;
            TimeOut = modem.TimeOut;
        }

        protected override bool SaveData()
        {
            // Checks stop at the first failing pager, which becomes the selection so the user
            // lands on the entry to fix.
            foreach (var pager in Pagers)
            {
                if (pager.MonitoringProfile == null)
                {
                    DialogService.OpenMessage("Monitoring Profile required.".Translate(), Header);
                    CurrentPager = pager;
                    return false;
                }

                if (pager.OutputFormat == null)
                {
                    DialogService.OpenMessage("Output Format required.".Translate(), Header);
                    CurrentPager = pager;
                    return false;
                }

                if (string.IsNullOrWhiteSpace(pager.Name))
                {
                    DialogService.OpenMessage("%1 cannot be empty".Translate("Pager".Translate()), Header);
                    CurrentPager = pager;
                    return false;
                }
            }

            // The limit counts only enabled pagers and applies only when mass notification is not
            // disabled, e.g. six enabled pagers block the save.
            if (MatrixDataCache.MassNotificationMode != MassNotificationMode.Disabled)
            {
                if (Pagers.Count(p => p.Enabled) > 5)
                {
                    DialogService.OpenMessage("Only five pagers can be enabled when mass notification mode is enabled.".Translate(), Header);
                    return false;
                }
            }

            // Names are grouped with default string equality, so "Pager" and "pager" count as
            // different; blank names were already rejected above.
            if (Pagers.GroupBy(pager => pager.Name).Any(group => group.Count() > 1))
            {
                DialogService.OpenMessage("Each item should have a unique name.".Translate(), Header);
                return false;
            }

            // Enabled is inverted back to Disabled, and each chosen hour is stored as that hour on
            // 0001-01-01 with zero minutes.
            WorkstationData.SavePagers(Pagers.Select(pager => new TapPager(
                pager.Name,
                pager.Phone,
                pager.Pin,
                !pager.Enabled,
                pager.AllDay,
                pager.StartTime == null ? default(DateTime?) : new DateTime(1, 1, 1, pager.StartTime.Hour, 0, 0),
                pager.StopTime == null ? default(DateTime?) : new DateTime(1, 1, 1, pager.StopTime.Hour, 0, 0),
                pager.MonitoringProfile.Id,
                pager.OutputFormat.Name)));

            // The arguments follow SaveTapModem's own order, which is not the order of the
            // properties; a blank field is saved as 0.
            WorkstationData.SaveTapModem(
                DialingDelay.GetValueOrDefault(),
                TimeOut.GetValueOrDefault(),
                RetryCount.GetValueOrDefault(),
                RetryDelay.GetValueOrDefault());

            return true;
        }

        private void Add()
        {
            var name = string.Empty;
            // Prompts again after a duplicate name, showing the rejected text as the starting
            // value; an empty result, as from cancelling, ends Add without a new pager.
            while (true)
            {
                name = DialogService.OpenTextInputPrompt("Pager".Translate(), "Enter A Name for the New Pager".Translate(), "Enter a pager name".Translate(), name, 50, false);
                if (string.IsNullOrEmpty(name))
                {
                    return;
                }

                // Uses the same exact, case-sensitive comparison as the uniqueness check in
                // SaveData.
                if (Pagers.Any(p => p.Name == name))
                {
                    DialogService.OpenMessage("Pager '%1' already exists.Please choose another name.".Translate(name), "Pager".Translate());
                    continue;
                }

                break;
            }

            // A new pager starts enabled for the whole day with the first profile and format;
            // either may be null when its list is empty, which SaveData then rejects.
            var pager = new PagerViewModel(this)
            {
                AllDay = true,
                Enabled = true,
                MonitoringProfile = MonitoringProfileOptions.FirstOrDefault(),
                Name = name,
                OutputFormat = OutputFormatOptions.FirstOrDefault()
            };

            Pagers.Add(pager);
            CurrentPager = pager;
        }

        private void Remove()
        {
            // CurrentPager is non-null here because the command's CanExecute requires it.
            if (DialogService.OpenPrompt("Delete pager record for %1".Translate(CurrentPager.Name), "Remove Pager".Translate()))
            {
                Pagers.Remove(CurrentPager);
                // Clearing the selection disables RemoveCommand again and empties the preview.
                CurrentPager = null;
                HasChanges = true;
            }
        }
    }
}

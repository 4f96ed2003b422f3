/*
 * Edits the workstation's email notification settings: the SMTP server connection and a list of
 * recipient entries, each with a schedule, monitoring profile and output format. LoadData first
 * fills the hour, monitoring profile and output format option lists, then builds one
 * EmailViewModel per stored email and points it at instances from those lists. SaveData validates
 * the server fields and every entry, then replaces all stored email records and the server config
 * in one pass. The selected entry drives the sample-text preview and whether Remove is enabled.
 * The test-send command uses the current, possibly unsaved, server fields.
 */
using Matrix.Common;
using Matrix.Common.Db;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Windows.Input;
using Matrix.Workstation.Email;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class EmailOptionsGroupViewModel : OptionsGroupViewModel
    {
        private EmailViewModel _currentEmail;
        private bool _emailOnlyOffnormal;
        private string _smtpServer;
        private string _returnAddress;
        private string _subject;
        private string _sampleText;
        private bool _hasAuthentication;
        private int _port;
        private string _username;
        private string _password;
        private bool _isSsl;

        public EmailOptionsGroupViewModel(
            IDialogService dialogService,
            IMatrixDataCache matrixDataCache,
            WorkstationData workstationData,
            KeyPermissions keyPermission)
            : base(dialogService)
        {
            AddCommand = new DelegateCommand(Add);
            // Remove is enabled only while an entry is selected; the CurrentEmail setter re-raises
            // CanExecuteChanged so the button follows the selection.
            RemoveCommand = new DelegateCommand(Remove, () => CurrentEmail != null);
            SendEmailCommand = new DelegateCommand(SendEmail);
            WorkstationData = workstationData;
            MatrixDataCache = matrixDataCache;
            KeyPermissions = keyPermission;
        }

        private KeyPermissions KeyPermissions { get; }

        private WorkstationData WorkstationData { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        /// <summary>
        /// Turns sample field output into the preview text for the selected entry's output format.
        /// </summary>
        private TextOutputFormatter OutputFormatter { get; } = new TextOutputFormatter();

        public ObservableCollection<TimeOptionViewModel> TimeOptions { get; } = new ObservableCollection<TimeOptionViewModel>();

        public ObservableCollection<OptionsMonitoringProfileViewModel> MonitoringProfileOptions { get; } =
            new ObservableCollection<OptionsMonitoringProfileViewModel>();

        public ObservableCollection<OutputFormatViewModel> OutputFormatOptions { get; } =
            new ObservableCollection<OutputFormatViewModel>();

        public ObservableCollection<EmailViewModel> Emails { get; } =
            new ObservableCollection<EmailViewModel>();

        /// <summary>
        /// Selecting an entry also rebuilds SampleText; with no selection, or a format name
        /// WorkstationData does not know, the preview is set to an empty string.
        /// </summary>
        public EmailViewModel CurrentEmail
        {
            get { return _currentEmail; }
            set
            {
                SetProperty(ref _currentEmail, value, () => CurrentEmail);
                RemoveCommand.RaiseCanExecuteChanged();

                IOutputFormat outputFormat = WorkstationData.GetOutputFormat(value?.OutputFormat?.Name);
                SampleText = outputFormat != null ? OutputFormatter.Generate(GetSampleFieldOutput(outputFormat), outputFormat) : string.Empty;
            }
        }

        public bool EmailOnlyOffnormal
        {
            get { return _emailOnlyOffnormal; }
            set { Change(ref _emailOnlyOffnormal, value, () => EmailOnlyOffnormal); }
        }

        public string SmtpServer
        {
            get { return _smtpServer; }
            set { Change(ref _smtpServer, value, () => SmtpServer); }
        }

        public string ReturnAddress
        {
            get { return _returnAddress; }
            set { Change(ref _returnAddress, value, () => ReturnAddress); }
        }

        public string Subject
        {
            get { return _subject; }
            set { Change(ref _subject, value, () => Subject); }
        }

        public string SampleText
        {
            get { return _sampleText; }
            set { SetProperty(ref _sampleText, value, () => SampleText); }
        }

        public int Port
        {
            get { return _port; }
            set { Change(ref _port, value, () => Port); }
        }

        public bool HasAuthentication
        {
            get { return _hasAuthentication; }
            set { Change(ref _hasAuthentication, value, () => HasAuthentication); }
        }

        public string Username
        {
            get { return _username; }
            set { Change(ref _username, value, () => Username); }
        }

        public string Password
        {
            get { return _password; }
            set { Change(ref _password, value, () => Password); }
        }

        public bool IsSsl
        {
            get { return _isSsl; }
            set { Change(ref _isSsl, value, () => IsSsl); }
        }

        public DelegateCommand AddCommand { get; }

        public DelegateCommand RemoveCommand { get; }

        public ICommand SendEmailCommand { get; }

        public override string Header => TranslatorExtensions.Translate("Email");

        protected override string SaveMessage => "Save changes to Email?".Translate();

        /// <summary>
        /// Same preview logic as the CurrentEmail setter, for refreshing the preview when the
        /// selection has not changed.
        /// </summary>
        public void UpdateSampleText()
        {
            IOutputFormat outputFormat = WorkstationData.GetOutputFormat(CurrentEmail?.OutputFormat?.Name);
            SampleText = outputFormat != null ? OutputFormatter.Generate(GetSampleFieldOutput(outputFormat), outputFormat) : string.Empty;
        }

        /// <summary>
        /// Option lists must be filled before the emails, because each email's StartTime, StopTime,
        /// MonitoringProfile and OutputFormat are looked up as instances from those lists.
        /// </summary>
        protected override void LoadData()
        {
            // The stored flag has the opposite meaning to the checkbox: EmailNormalEvents true
            // shows as EmailOnlyOffnormal false.
            EmailOnlyOffnormal = !WorkstationData.EmailNormalEvents;
            TimeOptions.Clear();
            // One option per hour, 0 to 23, labelled with the local short time format, so
            // schedules can only hold whole hours.
            for (int i = 0; i < 24; i++)
            {
                TimeOptions.Add(new TimeOptionViewModel(i, new DateTime(1, 1, 1, i, 0, 0).ToShortTimeString()));
            }

            MonitoringProfileOptions.Clear();
            MonitoringProfileOptions.AddRange(MatrixDataCache.MonitoringProfiles.Select(
                mp => new OptionsMonitoringProfileViewModel(mp)));

            OutputFormatOptions.Clear();
            OutputFormatOptions.AddRange(
                WorkstationData.OutputFormats.Select(of => new OutputFormatViewModel(of.Name)));

            Emails.Clear();
            // Stored times match an option by hour alone, so a stored 14:30 selects the 14:00
            // option and the minutes are dropped on the next save.
            foreach (Matrix.Common.Db.Email email in WorkstationData.Emails)
            {
                // A monitoring profile key with no match falls back to the monitor-all profile. An
                // unknown output format name leaves OutputFormat null, and SaveData then refuses
                // to save until one is chosen.
                Emails.Add(new EmailViewModel(this)
                {
                    Name = email.Name,
                    Address = email.EmailAddress,
                    Enabled = !email.Disabled,
                    AllDay = email.AllDay,
                    StartTime = email.StartTime.HasValue
                        ? TimeOptions.FirstOrDefault(o => o.Hour == email.StartTime.Value.Hour)
                        : null,
                    StopTime = email.EndTime.HasValue
                        ? TimeOptions.FirstOrDefault(o => o.Hour == email.EndTime.Value.Hour)
                        : null,
                    MonitoringProfile = MonitoringProfileOptions.FirstOrDefault(o =>
                                            o.Id == email.MonitoringProfileKey) ??
                                        MonitoringProfileOptions.FirstOrDefault(x => x.Id ==
                                            DbMonitoringProfile.MonitorAllProfileKey),
                    OutputFormat = OutputFormatOptions.FirstOrDefault(o =>
                        o.Name == email.OutputFormatName),
                    LinkedMedia = email.LinkedText,
                    Sms = email.Sms,
                    ScreenShot = email.ScreenShot,
                    EnableEmailScreenShot = KeyPermissions.IsUlNotifier
                });
            }

            CurrentEmail = Emails.FirstOrDefault();
            // With no stored server config, defaults are used: null host, addresses and
            // credentials, port 25, no SSL.
            EmailServerConfig emailServer = WorkstationData.EmailServer ?? new EmailServerConfig(null, null, null, 25, null, null, false);
            SmtpServer = emailServer.SmtpServer;
            ReturnAddress = emailServer.ReturnAddress;
            Subject = emailServer.SubjectLine;
            Password = emailServer.Password ?? string.Empty;
            Port = emailServer.Port;
            Username = emailServer.Username;
            IsSsl = emailServer.IsSsl;
            // Authentication is not stored separately; it is inferred from a non-blank username.
            HasAuthentication = !string.IsNullOrWhiteSpace(Username);
        }

        protected override bool SaveData()
        {
            // Server checks run only when a host is entered, so an empty SmtpServer can be saved
            // with no return address or subject.
            if (!string.IsNullOrEmpty(SmtpServer))
            {
                // The host must either parse as an IP address or resolve through
                // IPHelper.GetIPByHost, so an unresolvable name is rejected even if it is spelled
                // correctly.
                if (SmtpServer.ToIPAddress() == null && IPHelper.GetIPByHost(SmtpServer) == null)
                {
                    DialogService.OpenMessage(TranslatorExtensions.Translate("SMTP Server required."), TranslatorExtensions.Translate("Email Settings"));
                    return false;
                }

                if (!ValidateEmailAddress(ReturnAddress))
                {
                    DialogService.OpenMessage(TranslatorExtensions.Translate("Return Address required."), TranslatorExtensions.Translate("Email Settings"));
                    return false;
                }

                if (string.IsNullOrWhiteSpace(Subject))
                {
                    DialogService.OpenMessage("Enter Subject".Translate(), TranslatorExtensions.Translate("Email Settings"));
                    return false;
                }
            }

            // Names are grouped with default string equality, which is case-sensitive, so "Ops"
            // and "ops" count as different names.
            if (Emails.GroupBy(email => email.Name).Any(group => group.Count() > 1))
            {
                DialogService.OpenMessage("Each item should have a unique name.".Translate(), Header);
                return false;
            }

            // Checks stop at the first failing entry and select it, so the user sees the entry
            // that needs fixing.
            foreach (EmailViewModel viewModel in Emails)
            {
                if (viewModel.MonitoringProfile == null)
                {
                    DialogService.OpenMessage("Monitoring Profile required.".Translate(), Header);
                    CurrentEmail = viewModel;
                    return false;
                }

                if (viewModel.OutputFormat == null)
                {
                    DialogService.OpenMessage("Output Format required.".Translate(), Header);
                    CurrentEmail = viewModel;
                    return false;
                }

                if (string.IsNullOrWhiteSpace(viewModel.Name))
                {
                    DialogService.OpenMessage("%1 cannot be empty".Translate("Email"), Header);
                    CurrentEmail = viewModel;
                    return false;
                }

                if (!ValidateEmailAddress(viewModel.Address))
                {
                    DialogService.OpenMessage(TranslatorExtensions.Translate("Email address not formatted correctly."), Header);
                    CurrentEmail = viewModel;
                    return false;
                }
            }

            // mass notification mode only wants 5 live events
            if (MatrixDataCache.MassNotificationMode != MassNotificationMode.Off)
            {
                // With mass notification on, enabled entries are capped at five; disabled entries
                // do not count toward the cap.
                if (Emails.Count(p => p.Enabled) > 5)
                {
                    DialogService.OpenMessage(
                        TranslatorExtensions.Translate("Only five emails can be enabled when mass notification mode is enabled."), Header);
                    return false;
                }
            }
            // Existing records are snapshotted with ToList before deletion so the delete calls do
            // not change the sequence being enumerated; every stored email is then rewritten from
            // the view models.
            foreach (Matrix.Common.Db.Email email in WorkstationData.Emails.ToList())
            {
                WorkstationData.DeleteEmail(email);
            }

            foreach (EmailViewModel viewModel in Emails)
            {
                // Enabled is stored inverted as the disabled flag, and times are stored as
                // hour-only DateTime values on 1 January of year 1.
                WorkstationData.Write(new Matrix.Common.Db.Email(
                    viewModel.Name,
                    viewModel.Address,
                    viewModel.LinkedMedia,
                    viewModel.Sms,
                    !viewModel.Enabled,
                    viewModel.AllDay,
                    viewModel.StartTime == null ? (DateTime?)null : new DateTime(1, 1, 1, viewModel.StartTime.Hour, 0, 0),
                    viewModel.StopTime == null ? (DateTime?)null : new DateTime(1, 1, 1, viewModel.StopTime.Hour, 0, 0),
                    viewModel.MonitoringProfile.Id,
                    viewModel.OutputFormat.Name,
                    viewModel.ScreenShot));
            }

            // Credentials are saved only when authentication is on; otherwise null is stored for
            // both, which leaves HasAuthentication false on the next load.
            WorkstationData.SaveEmailServer(SmtpServer, ReturnAddress, Subject, Port,
                HasAuthentication ? Username : null, HasAuthentication ? Password : null, IsSsl);
            WorkstationData.EmailNormalEvents = !EmailOnlyOffnormal;

            return true;
        }

        /// <summary>
        /// Loose shape check, not full address parsing: the first '@' must not be at position 0,
        /// the last '.' must come at least two characters after it, and the address must not end
        /// with '.'.
        /// </summary>
        private static bool ValidateEmailAddress(string emailAddress)
        {
            if (emailAddress == null)
            {
                return false;
            }

            // check to see if it has an @ somewhere in the middle of the string
            int index1 = string.IsNullOrEmpty(emailAddress) ? -1 : emailAddress.IndexOf("@", StringComparison.Ordinal);
            int index2 = emailAddress.LastIndexOf(".", StringComparison.Ordinal);

            // An empty string sets index1 to -1, so it fails here along with null.
            return index1 >= 1
                   && index2 > index1 + 1
                   && index2 != emailAddress.Length - 1;
        }

        /// <summary>
        /// Keeps prompting until the name is new or the user cancels. A cancelled or empty entry
        /// adds nothing.
        /// </summary>
        private void Add()
        {
            string newEmailAddressName = string.Empty;
            string name;

            while (true)
            {
                name = DialogService.OpenTextInputPrompt("Email".Translate(), "Enter A Name for the New Email Address".Translate(),
                    "Enter an email name".Translate(), newEmailAddressName, 50);

                if (string.IsNullOrEmpty(name))
                {
                    return;
                }

                // Same case-sensitive comparison as the duplicate check in SaveData.
                if (!Emails.Any(p => p.Name == name))
                {
                    break;
                }

                DialogService.OpenMessage(
                    "Email '%1' already exists.Please choose another name.".Translate(name), "Email".Translate());
                // The rejected name pre-fills the next prompt so the user can edit it rather than
                // retype it.
                newEmailAddressName = name;
            }

            // New entries take the first monitoring profile and output format. If either list is
            // empty the value is null, and SaveData blocks the save until one is picked.
            var newEmail = new EmailViewModel(this)
            {
                AllDay = true,
                Enabled = true,
                MonitoringProfile = MonitoringProfileOptions.FirstOrDefault(),
                Sms = false,
                LinkedMedia = false,
                Name = name,
                OutputFormat = OutputFormatOptions.FirstOrDefault(),
                ScreenShot = false,
                EnableEmailScreenShot = KeyPermissions.IsUlNotifier
            };
            Emails.Add(newEmail);
            CurrentEmail = newEmail;
        }

        private void Remove()
        {
            // The item is removed only after the user confirms the prompt. The command's
            // CanExecute guarantees CurrentEmail is not null here.
            if (
                DialogService.OpenPrompt("Delete email record for %1".Translate(CurrentEmail.Name),
                    "Remove Email".Translate()))
            {
                Emails.Remove(CurrentEmail);
                CurrentEmail = null;
                // Set explicitly so that a removal marks this options group as changed.
                HasChanges = true;
            }
        }

        /// <summary>
        /// Sends a test message using the fields as they stand in the form, not the saved config,
        /// so settings can be tried before saving. A blank address cancels the send.
        /// </summary>
        private void SendEmail()
        {
            string emailAddress = DialogService.OpenTextInputPrompt(TranslatorExtensions.Translate("Test Email"),
                TranslatorExtensions.Translate("Enter an email address"), TranslatorExtensions.Translate("Email address"),
                string.Empty, 255);

            if (!string.IsNullOrWhiteSpace(emailAddress))
            {
                try
                {
                    // The catch only covers errors raised while building the client and message;
                    // for example, MailMessage throws on a null or malformed return address.
                    // Failures during delivery are reported through SendCompleted instead.
                    var smtpClient = new SmtpClient(SmtpServer, Port);
                    if (HasAuthentication)
                    {
                        smtpClient.Credentials = new NetworkCredential(Username, Password);
                    }
                    
                    smtpClient.EnableSsl = IsSsl;
                    var message = new MailMessage(ReturnAddress, emailAddress,
                        TranslatorExtensions.Translate("Workstation Test Email"), TranslatorExtensions.Translate("This is a test email."));

                    smtpClient.SendCompleted += OnSmtpClientSendCompleted;
                    smtpClient.SendMailAsync(message);
                }
                catch (Exception ex)
                {
                    DialogService.OpenMessage(Transport.GetErrorMessage(ex), TranslatorExtensions.Translate("Test Email"));
                }
            }
        }

        /// <summary>
        /// Detaches itself from the client that raised the event and shows any delivery error. A
        /// successful send produces no message.
        /// </summary>
        private void OnSmtpClientSendCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((SmtpClient)sender).SendCompleted -= OnSmtpClientSendCompleted;
            if (e.Error != null)
            {
                DialogService.OpenMessage(Transport.GetErrorMessage(e.Error), TranslatorExtensions.Translate("Test Email"));
            }
        }
    }
}

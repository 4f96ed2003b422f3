/*
 * View model behind the diagnostics window. LoadCommand asks the diagnostics service for a
 * challenge and publishes it through change notification, the user's typed answer lands in
 * ChallengeResponse, and StartCommand submits it to the service. A rejected answer shows an error
 * message, and Start hands the service's verdict back to the command.
 */
using System.Reactive;
using System.Windows;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.Diagnostic
{
    using Prism.Mvvm;

    internal sealed class AdvancedDiagnosticsWindowViewModel : BindableBase
    {
        public AdvancedDiagnosticsWindowViewModel(IDiagnostics diagnostics, IMessageDialog messageDialog)
        {
            Diagnostics = diagnostics;
            MessageDialog = messageDialog;
            // Each load replaces Challenge, and SetProperty raises the change so the displayed
            // challenge updates.
            LoadCommand = new DelegateCommand(() => Challenge = Diagnostics.GenerateChallenge());
            StartCommand = new DelegateCancelCommand(Start);
        }

        private IMessageDialog MessageDialog { get; }

        private IDiagnostics Diagnostics { get; }

        public ICommand LoadCommand { get; }

        public DelegateCancelCommand StartCommand { get; }

        public string Challenge
        {
            get { return _challenge; }
            private set { SetProperty(ref _challenge, value); }
        }

        public string ChallengeResponse { get; set; }

        /// <summary>
        /// Returns true only when the service accepts the response; on false the user has already
        /// been shown the error.
        /// </summary>
        private bool Start(bool a)
        {
            var success = Diagnostics.Enter(ChallengeResponse);

            if (!success)
            {
                MessageDialog.OpenMessage("Invalid Response".Translate(), "Advanced Diagnostics".Translate());
            }

            return success;
        }

        private string _challenge;
    }
}

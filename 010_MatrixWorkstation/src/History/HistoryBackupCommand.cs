/*
 * Implements a UI command that asks the user to confirm, then runs the history backup on a
 * background task and shows a completion message. It can run only while the current user has local
 * control and the data accessor reports the live database. It raises CanExecuteChanged whenever
 * the user or the database path changes.
 */
namespace Matrix.Workstation.History {
    using System;
    using System.Windows;
    using System.Windows.Input;
    using Common;
    using Workstation;
    using Workstation.Users;


    internal sealed class HistoryBackupCommand : ICommand {
        public HistoryBackupCommand(HistoryBackup historyBackup, IDialogService dialogService, IUserLoginService userLoginService, HistoryDataAccessor historyDataAccessor)
        {
            HistoryBackup = historyBackup;
            DialogService = dialogService;
            UserLoginService = userLoginService;
            HistoryDataAccessor = historyDataAccessor;

            // Both handlers make bound controls query CanExecute again when the logged-in user or
            // the database path changes. Without them a button would keep an out-of-date enabled
            // state.
            UserLoginService.UserChanged.Subscribe(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
            HistoryDataAccessor.DatabasePathChanged += (sender, e) =>  CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }


        HistoryBackup HistoryBackup { get; }


        IDialogService DialogService { get; }


        IUserLoginService UserLoginService { get; }


        HistoryDataAccessor HistoryDataAccessor { get; }



        public event EventHandler CanExecuteChanged;




        /// <summary>
        /// Both conditions must hold. For example, a user with local control who is viewing a
        /// non-live database cannot run the backup.
        /// </summary>
        public bool CanExecute(object parameter) => UserLoginService.User.Permissions.HasLocalControl && HistoryDataAccessor.IsLiveDatabase;




        public void Execute(object parameter)
        {
            if (DialogService.OpenPrompt(TranslatorExtensions.Translate("This function will back up your current history data to [Current Date].HIS'.  Proceed?", 4365), TranslatorExtensions.Translate("Backup History Database", 620))) {
                // The backup runs off the UI thread. The message dialog is then sent back with
                // InvokeUiIdle, so the dialog is opened on the UI thread rather than on the worker
                // task.
                TaskHelpers.Run(() => {
                    HistoryBackup.Backup();
                    string message = TranslatorExtensions.Translate("History backup is complete.  The current history file is now blank.", 4907);
                    Application.Current.InvokeUiIdle(() => DialogService.OpenMessage(message, TranslatorExtensions.Translate("Notification", 4672)));
                });
            }
        }
    }
}

using System.Windows.Input;
using Matrix.Common;
using Prism.Events;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// The commands of the main window's menu.
    /// </summary>
    internal sealed class MenuCommandsViewModel
    {
        public MenuCommandsViewModel(OpenCommand openCommand, SaveCommand saveCommand, MergeCommand mergeCommand, IDialogService dialogService, IEventAggregator eventAggregator, SystemFileLocator fileLocator)
        {
            OpenCommand = openCommand;
            SaveCommand = saveCommand;
            MergeCommand = mergeCommand;

            // Cancel on the save prompt keeps the program open; Yes has saved and No discards.
            ExitCommand = new DelegateCommand(() =>
            {
                if (dialogService.AskForSaveChanges(eventAggregator, fileLocator.IsLiveSystem).HasValue)
                {
                    eventAggregator.GetEvent<ApplicationClosingEvent>().Publish();
                }
            });
        }

        public MenuCommand OpenCommand { get; }

        public MenuCommand SaveCommand { get; }

        public MenuCommand MergeCommand { get; }

        public ICommand ExitCommand { get; }
    }
}

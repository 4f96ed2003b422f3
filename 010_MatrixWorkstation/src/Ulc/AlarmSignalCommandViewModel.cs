/*
 * Button for the alarm signal command. It is applicable only while the command is allowed for the
 * current user, and on press it asks for confirmation before sending.
 */
using System.Windows;
using Matrix.Common;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Ulc
{
    internal sealed class AlarmSignalCommandViewModel : CommandButtonViewModel
    {
        public AlarmSignalCommandViewModel(AlarmSignalCommand alarmSignalCommand, IPromptDialog promptDialog)
        {
            AlarmSignalCommand = alarmSignalCommand;
            PromptDialog = promptDialog;

            // Permission changes are passed through InvokeUiIdle before Update runs, rather than
            // being applied directly in the handler.
            AlarmSignalCommand.IsAllowedChanged += (sender, e) => Application.Current.InvokeUiIdle(Update);
            Update();
        }

        private AlarmSignalCommand AlarmSignalCommand { get; }
        private IPromptDialog PromptDialog { get; }

        private void Update()
        {
            IsApplicable = AlarmSignalCommand.IsAllowed;
        }

        protected override void Execute()
        {
            string title = "Alarm Signal".Translate();
            // Declining the prompt sends nothing.
            if (PromptDialog.OpenPrompt("Are you sure you want to execute the %1 command?".Translate(title), title))
            {
                AlarmSignalCommand.Execute();
            }
        }
    }
}

/*
 * Backs a dialog that edits one integer with a title and prompt. Save and Cancel both raise Exit,
 * but only Save sets IsSaved; Value keeps whatever was typed either way, so callers should use it
 * only when IsSaved is true.
 */
using Matrix.Common;
using System;
using System.Windows.Input;

namespace Matrix.Workstation.History.ViewModels
{
    internal sealed class IntegerInputWindowViewModel
    {
        public IntegerInputWindowViewModel(int value, string title, string prompt)
        {
            this.Value = value;
            this.Title = title;
            this.Prompt = prompt;

            this.SaveCommand = new DelegateCommand(this.Save);
            // Cancel raises Exit without touching IsSaved, which stays false.
            this.CancelCommand = new DelegateCommand(() => this.Exit?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler Exit;

        public string Title { get; }
        public int Value { get; set; }
        public string Prompt { get; }
        public bool IsSaved { get; private set; }

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        private void Save()
        {
            this.IsSaved = true;
            this.Exit?.Invoke(this, EventArgs.Empty);
        }
    }
}

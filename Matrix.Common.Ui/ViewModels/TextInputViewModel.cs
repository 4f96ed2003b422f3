using System;
using Prism.Mvvm;

namespace Matrix.Common.Ui.ViewModels
{
    /// <summary>
    /// A line of text that the user types in a TextInputWindow. OK is enabled while the text is
    /// not empty, or always when AllowEmptyValue is set; IsSaved tells that the user chose OK.
    /// </summary>
    public class TextInputViewModel : BindableBase
    {
        private string _text;

        /// <param name="canCancel">false leaves out the Cancel button.</param>
        /// <param name="width">The width of the window.</param>
        public TextInputViewModel(string title, string prompt, int maxLength, string hintText, string text, bool canCancel = true, int width = 429)
        {
            Title = title;
            Prompt = prompt;
            MaxLength = maxLength;
            HintText = hintText;
            _text = text ?? string.Empty;
            CanCancel = canCancel;
            Width = width;
            OkCommand = new DelegateCommand(Save, () => AllowEmptyValue || !string.IsNullOrWhiteSpace(Text));
        }

        public event EventHandler Saved;

        public string Title { get; }

        public string Prompt { get; }

        public int MaxLength { get; }

        public string HintText { get; }

        public bool CanCancel { get; }

        public int Width { get; }

        public bool AllowEmptyValue { get; set; }

        public string Text
        {
            get { return _text; }
            set
            {
                if (SetProperty(ref _text, value ?? string.Empty))
                    OkCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsSaved { get; private set; }

        public DelegateCommand OkCommand { get; }

        private void Save()
        {
            IsSaved = true;
            Saved?.Invoke(this, EventArgs.Empty);
        }
    }
}

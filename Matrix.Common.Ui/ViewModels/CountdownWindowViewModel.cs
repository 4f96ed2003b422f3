using System;
using Prism.Mvvm;

namespace Matrix.Common.Ui.ViewModels
{
    /// <summary>
    /// A countdown as a CountdownWindow shows it: the message and the button's text are made from the
    /// seconds left, each second; Elapsed is raised when none are left.
    /// </summary>
    public class CountdownWindowViewModel : BindableBase, IDisposable
    {
        public const int Seconds = 30;

        private readonly Func<int, string> message;
        private readonly Func<int, string> buttonText;
        private readonly DateTime start = DateTime.Now;
        private readonly IDisposable timer;
        private int _remaining = Seconds;

        public CountdownWindowViewModel(string title, Func<int, string> message, Func<int, string> buttonText)
        {
            Title = title;
            this.message = message;
            this.buttonText = buttonText;
            timer = TaskHelpers.Poll(Tick, 1000);
        }

        public event EventHandler Elapsed;

        public string Title { get; }

        public int Remaining
        {
            get { return _remaining; }
            private set
            {
                if (SetProperty(ref _remaining, value))
                {
                    RaisePropertyChanged(nameof(Message));
                    RaisePropertyChanged(nameof(ButtonText));
                }
            }
        }

        public string Message => message(Remaining);

        public string ButtonText => buttonText(Remaining);

        public void Dispose() => timer.Dispose();

        private void Tick()
        {
            Remaining = Math.Max(0, Seconds - (int)(DateTime.Now - start).TotalSeconds);
            if (Remaining == 0)
            {
                timer.Dispose();
                Elapsed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

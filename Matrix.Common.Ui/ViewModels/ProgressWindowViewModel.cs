using Prism.Mvvm;

namespace Matrix.Common.Ui.ViewModels
{
    /// <summary>
    /// The progress of a long task as a ProgressWindow shows it; the task may report from any
    /// thread.
    /// </summary>
    public class ProgressWindowViewModel : BindableBase, IProgressReporter
    {
        private int _progress;
        private string _status;

        public ProgressWindowViewModel(string heading)
        {
            Heading = heading;
        }

        public string Heading { get; }

        public int Progress
        {
            get { return _progress; }
            private set { SetProperty(ref _progress, value); }
        }

        public string Status
        {
            get { return _status; }
            private set { SetProperty(ref _status, value); }
        }

        public void SetProgress(int percent)
        {
            Progress = percent;
        }

        public void SetStatus(string status)
        {
            Status = status;
        }
    }
}

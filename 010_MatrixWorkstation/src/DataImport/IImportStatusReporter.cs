namespace Matrix.Workstation.DataImport
{
    /// <summary>
    /// Shows and records the course of one import: started, its progress, and how it ended.
    /// </summary>
    internal interface IImportStatusReporter
    {
        void OnStarted(string source);

        void Report(int percent);

        void Report(string status);

        void OnFailure(string errorMessage);

        void OnSuccess();
    }
}

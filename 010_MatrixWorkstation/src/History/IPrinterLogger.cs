/*
 * Prints text to a printer log and reports whether it is running.
 */
namespace Matrix.Workstation.History
{
    internal interface IPrinterLogger
    {
        bool IsRunning { get; }
        void Print(string text);
    }
}

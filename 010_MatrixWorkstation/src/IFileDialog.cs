/*
 * Gets a file path for writing or for reading, starting from a default path.
 */
using System.Windows;
using Matrix.Common.Ui.Views;
using Microsoft.Win32;

namespace Matrix.Workstation
{
    internal interface IFileDialog
    {
        string GetWriteFile(string defaultPath, string fileName, bool overwritePrompt);
        /// <summary>
        /// When filter is omitted, it is null.
        /// </summary>
        string GetReadFile(string defaultPath, bool checkFileExists, string filter = null);
    }
}

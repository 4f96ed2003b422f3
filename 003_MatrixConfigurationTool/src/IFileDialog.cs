namespace Matrix.ConfigurationTool
{
    using System.Drawing;

    using Matrix.ConfigurationTool.ViewModels;

    /// <summary>
    /// Opens the file and colour pickers.
    /// </summary>
    internal interface IFileDialog
    {
        /// <summary>
        /// Gets a picker that copies the chosen file into a system folder.
        /// </summary>
        IFileDialog2 FileDialog { get; }

        /// <summary>
        /// Lets the user choose a colour.
        /// </summary>
        /// <param name="color">Colour to start with, or null.</param>
        /// <returns>The colour as a Win32 value, or null on cancel.</returns>
        int? GetColor(Color? color);

        /// <summary>
        /// Lets the user choose where to save a CSV file.
        /// </summary>
        /// <returns>The path, or null on cancel.</returns>
        string GetCsvFilePath();

        /// <summary>
        /// Lets the user choose an image for the system's Images folder.
        /// </summary>
        /// <param name="fileName">File name to propose, or null.</param>
        /// <returns>The file, or null on cancel.</returns>
        IFile GetImageFile(string fileName = null);

        /// <summary>
        /// Lets the user choose a background for the system's Backgrounds folder.
        /// </summary>
        /// <param name="fileName">File name to propose.</param>
        /// <returns>The file, or null on cancel.</returns>
        IFile GetBackgroundFile(string fileName);

        /// <summary>
        /// Lets the user choose a system database (Matrix.mdb).
        /// </summary>
        /// <returns>The path, or null on cancel.</returns>
        string GetMatrixDatabase();

        /// <summary>
        /// Lets the user choose a panel database.
        /// </summary>
        /// <returns>The path, or null on cancel.</returns>
        string GetPanelDatabase();
    }
}

/*
 * Gets a file for a destination; name and filter default to null.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    internal interface IFileDialog2
    {
        FileDialogResult GetFile(FileDestination fileDestination, string fileName = null, string filter = null);
    }
}

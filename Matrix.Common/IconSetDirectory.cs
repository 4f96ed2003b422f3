namespace Matrix.Common
{
    /// <summary>
    /// An icon set delivered with the suite: the device icons, buttons and labels that can replace
    /// those of a system.
    /// </summary>
    public sealed class IconSetDirectory : FileSystemDirectory
    {
        public IconSetDirectory(string directory)
            : base(directory)
        {
            DeviceIcons = new FileSystemDirectory(directory.CombinePaths("Devices"));
            Buttons = new FileSystemDirectory(directory.CombinePaths("Buttons"));
            Labels = new FileSystemDirectory(directory.CombinePaths("Labels"));
        }

        public FileSystemDirectory DeviceIcons { get; }

        public FileSystemDirectory Buttons { get; }

        public FileSystemDirectory Labels { get; }
    }
}

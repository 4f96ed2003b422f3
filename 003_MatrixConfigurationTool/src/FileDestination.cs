using System;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// The folder of the configuration system that a kind of file goes to, as the file locator
    /// finds it.
    /// </summary>
    internal sealed class FileDestination
    {
        public FileDestination(SystemFileLocator locator, Func<ISystemDirectory, IFileSystemDirectory> getPath)
        {
            Locator = locator;
            GetPath = getPath;
        }

        private SystemFileLocator Locator { get; }

        private Func<ISystemDirectory, IFileSystemDirectory> GetPath { get; }
    }
}

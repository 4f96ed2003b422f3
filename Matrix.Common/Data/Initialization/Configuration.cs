namespace Matrix.Common.Data.Initialization
{
    /// <summary>
    /// What a procedure does to a system folder; the Include/Use calls chain.
    /// </summary>
    public sealed class Configuration
    {
        public Configuration(ISystemDirectory system)
        {
            SystemDirectory = system;
        }

        public ISystemDirectory SystemDirectory { get; }

        public bool IsRandomSystemDescription { get; private set; }

        public bool IsAdminPasswordPromptIncluded { get; private set; }

        /// <summary>
        /// A new system gets a description of its own, so that two new systems never share one.
        /// </summary>
        public Configuration UseRandomSystemDescription()
        {
            IsRandomSystemDescription = true;
            return this;
        }

        /// <summary>
        /// The administrator's password is to be asked for when the system holds an administrator;
        /// a system that Creator makes holds no users yet.
        /// </summary>
        public Configuration IncludeAdminPasswordPrompt()
        {
            IsAdminPasswordPromptIncluded = true;
            return this;
        }

        public bool IsProgressIncluded { get; private set; }

        public bool IsSystemDescriptionPromptIncluded { get; private set; }

        // The procedures here show no window: a program that asks for progress or a description
        // takes that step with its own windows (the Configuration Tool's DataLoader). The steps
        // that only return are taken by nothing (README): the systems hold no system password and
        // no default files, and the floor plans are kept in the infinite canvas's form already.

        /// <summary>The data folder of an older installation is to be upgraded to this version's layout.</summary>
        public Configuration IncludeDataDirectoryUpgrade()
        {
            return this;
        }

        /// <summary>The system folder is to be backed up before an upgrade changes it.</summary>
        public Configuration IncludeDataBackup()
        {
            return this;
        }

        /// <summary>The floor plans of an older system are to be converted to the infinite canvas.</summary>
        public Configuration IncludeFloorplanToInfiniteCanvasUpgrader()
        {
            return this;
        }

        /// <summary>The procedure is to show its progress; <paramref name="directory"/> is the program's data folder.</summary>
        public Configuration IncludeProgress(string directory)
        {
            IsProgressIncluded = true;
            return this;
        }

        /// <summary>The system's password is to be asked for before the system is opened.</summary>
        public Configuration IncludeSystemPasswordPrompt()
        {
            return this;
        }

        /// <summary>The user is to be asked for the system's description.</summary>
        public Configuration IncludeSystemDescriptionPrompt()
        {
            IsSystemDescriptionPromptIncluded = true;
            return this;
        }

        /// <summary>The default files are not to be added to the system.</summary>
        public Configuration ExcludeDefaultFiles()
        {
            return this;
        }
    }
}

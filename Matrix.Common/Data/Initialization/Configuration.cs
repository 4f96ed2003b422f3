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
    }
}

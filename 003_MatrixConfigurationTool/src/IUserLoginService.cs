namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Represents services that log the user onto the configuration tool.
    /// </summary>
    internal interface IUserLoginService
    {
        /// <summary>
        /// Logs the user into the configuration tool.
        /// </summary>
        /// <param name="useSystemLogIn">if false, login based on the 'current user'. If true, login based on the current system.</param>
        /// <returns>True if a user was selected. False if the login window was closed or canceled. That is valid when using authentication options that are login free.</returns>
        bool Login(bool useSystemLogIn);
    }
}

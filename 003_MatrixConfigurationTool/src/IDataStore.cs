namespace Matrix.ConfigurationTool
{
    using System;

    using Matrix.Common;
    using Matrix.Common.Db;

    /// <summary>
    /// Defines a source of system data that can be used by forms.
    /// </summary>
    internal interface IDataStore : IDisposable
    {
        /// <summary>
        /// Gets the statistics database.
        /// </summary>
        Common.Db.IMstStatDB MstStatDb { get; }

        /// <summary>
        /// Gets the matrix database.
        /// </summary>
        IMatrixDB MatrixDb { get; }

        /// <summary>
        /// Gets the plugin file object.
        /// </summary>
        IPluginFileReader PluginFile { get; }

        /// <summary>
        /// Gets the complete matrix data.
        /// </summary>
        MatrixData MatrixData { get; }

        /// <summary>
        /// Gets the display data.
        /// </summary>
        ConfigurationData ConfigurationData { get; }

        /// <summary>
        /// Gets the workstation information.
        /// </summary>
        WorkstationInfo WorkstationInfo { get; }

        /// <summary>
        /// Gets a value indicating whether the current system is in test mode.
        /// </summary>
        bool IsTestMonitoringActive { get; }

        /// <summary>
        /// Gets or sets the system description.
        /// </summary>
        string SystemDescription { get; set; }

        /// <summary>
        /// Loads the project data.
        /// </summary>
        void Load();

        /// <summary>
        /// Saves the matrix data.
        /// </summary>
        void SaveMatrixData();

        /// <summary>
        /// Reads the system data.
        /// </summary>
        void ReadMatrixData();

        /// <summary>
        /// Saves the configuration tool data.
        /// </summary>
        void SaveConfigToolData();

        /// <summary>
        /// Sets the last update date.
        /// </summary>
        void SetLastUpdate();

        /// <summary>
        /// Returns the Id of the user who is currently logged in on the workstation of this data store.
        /// </summary>
        int GetCurrentlyLoggedInUserId();
    }
}

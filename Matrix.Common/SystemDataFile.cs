using System;
using System.Globalization;

namespace Matrix.Common
{
    /// <summary>
    /// The state that the programs of this PC share, one key=value line each.
    /// </summary>
    public sealed class SystemData
    {
        /// <summary>
        /// 0 when nobody is logged in.
        /// </summary>
        public int CurrentlyLoggedInUserId { get; set; }

        /// <summary>
        /// The security flags of the log-in on this PC; with 1024 the Configuration Tool opens the
        /// live system without a log-in of its own.
        /// </summary>
        public int UserSecurityLevel { get; set; }

        /// <summary>
        /// When the Configuration Tool last marked its system updated; null when not marked.
        /// </summary>
        public DateTime? LastUpdate { get; set; }
    }

    public sealed class SystemDataFile : ISystemDataFile
    {
        public SystemDataFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        /// <summary>
        /// A missing file or key reads as the default value.
        /// </summary>
        public SystemData Read()
        {
            using (var file = new KeyValueFile(FileName))
            {
                return new SystemData
                {
                    CurrentlyLoggedInUserId = int.TryParse(file.Get("CurrentlyLoggedInUserId", null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? id : 0,
                    UserSecurityLevel = int.TryParse(file.Get("UserSecurityLevel", null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var level) ? level : 0,
                    LastUpdate = DateTime.TryParse(file.Get("LastUpdate", null), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var time) ? time : (DateTime?)null
                };
            }
        }

        /// <summary>
        /// Records the user logged in on this PC; 0 for nobody.
        /// </summary>
        public void WriteLoggedInUser(int userId)
        {
            using (var file = new KeyValueFile(FileName))
            {
                file.Set("CurrentlyLoggedInUserId", userId.ToString(CultureInfo.InvariantCulture));
                file.Save();
            }
        }

        /// <summary>
        /// Marks the configuration system updated at the given time, for the workstation to import;
        /// null clears the mark.
        /// </summary>
        public void WriteLastUpdate(DateTime? lastUpdate)
        {
            using (var file = new KeyValueFile(FileName))
            {
                file.Set("LastUpdate", lastUpdate?.ToString("o", CultureInfo.InvariantCulture));
                file.Save();
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.Workstation
{
    /// <summary>
    /// A status class of the system: how its events are shown and sounded.
    /// </summary>
    public sealed class StatusClass
    {
        public StatusClass(DbStatusClass statusClass, IEnumerable<Db.Status> statuses = null)
        {
            Statuses = statuses?.ToList() ?? new List<Db.Status>();
            Id = statusClass.StatusClassNum;
            Name = statusClass.Description.Translate(statusClass.ResId);
            EnglishName = statusClass.Description;
            Color = statusClass.Color;
            SoundFile = statusClass.SoundFile;
            IsVisible = statusClass.IsVisible;
        }

        public int Id { get; }

        public string Name { get; }

        /// <summary>The name untranslated, as the database holds it.</summary>
        public string EnglishName { get; }

        /// <summary>A Win32 colour (0x00BBGGRR).</summary>
        public int Color { get; }

        public string SoundFile { get; }

        /// <summary>Whether the system shows the class.</summary>
        public bool IsVisible { get; }

        /// <summary>The catalog's statuses of the class.</summary>
        public IReadOnlyList<Db.Status> Statuses { get; }
    }
}

/*
 * Reads and updates status classes in the Matrix database and looks up their default sounds in the
 * MstStat database. Update loads the stored class, changes only its color, sound and visibility,
 * and writes it back, doing nothing if the id is not found.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using System.Windows.Controls;

namespace Matrix.ConfigurationTool
{
    internal sealed class StatusClassDatabase
    {
        public StatusClassDatabase(IMatrixDB matrixDb, IMstStatDB mstStatDb)
        {
            MatrixDb = matrixDb;
            MstStatDb = mstStatDb;
        }

        private IMatrixDB MatrixDb { get; }
        private IMstStatDB MstStatDb { get; }

        public IEnumerable<DbStatusClass> GetStatusClasses() => MatrixDb.GetStatusClassList().ToList();

        public void Update(int id, int color, string soundFile, bool isVisible)
        {
            var statusInfo = new DbStatusClass();
            if (!MatrixDb.GetStatusClass(ref statusInfo, id)) return;

            statusInfo.Color = color;
            // A class without sound always has its sound file cleared, whatever value is passed
            // in.
            statusInfo.SoundFile = statusInfo.HasSound ? soundFile : string.Empty;
            // Classes that may not be hidden are always written as visible; for example, id 6 with
            // isVisible false is stored as visible.
            statusInfo.IsVisible = !CanSetIsVisible(id) || isVisible;
            MatrixDb.WriteStatusClass(ref statusInfo);
        }

        public string GetDefaultSoundFileName(int id)
        {
            // Returns null when MstStatDb has no status class for the id.
            return MstStatDb.GetStatusClass(id)?.DefaultAudioFile;
        }

        public bool CanSetIsVisible(int id)
        {
            // Ids 6, 8 and 0 are the only ones whose visibility can't be changed.
            return !id.In(6, 8, 0);
        }
    }
}

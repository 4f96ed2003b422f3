/*
 * Reads and writes screens, screen links and screen properties through an IMatrixDB. Each method
 * fills a fresh record by ref, then updates it, deletes it or creates a new one. GetScreen builds
 * a DbScreenExtended that carries the screen key, its property list and, when exactly one exists,
 * its link. Write, UpdateLink and UpdateScreenProperty act as upserts keyed on an id: an existing
 * record is changed or, given blank input, deleted, and a missing one is created only when the
 * input is non-blank.
 */
using System.Collections.Generic;
using Matrix.Common;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    internal sealed class ScreenDatabase
    {
        public ScreenDatabase(IMatrixDB matrixDb)
        {
            MatrixDb = matrixDb;
        }

        private IMatrixDB MatrixDb { get; }

        public DbScreenExtended GetScreen(int id)
        {
            var screen = new DbScreen();
            // The bool result of the lookup is not checked, so an unknown id still yields an
            // extended screen built from whatever the call leaves in screen.
            this.MatrixDb.GetScreen(ref screen, id);
            return this.CreateScreenExtended(screen);
        }

        public IEnumerable<DbScreenProperty> GetScreenProperties(int screenId)
        {
            // ToList reads the whole result before returning, so callers get a finished list
            // rather than a deferred query.
            return this.MatrixDb.GetScreenPropertyList(screenId).ToList();
        }

        public IEnumerable<DbScreen> GetScreens(int? screenId=null)
        {
            // A null id falls back to DbScreen.HomeScreenParentId, so calling with no argument
            // queries the list for that id.
            return this.MatrixDb.GetScreenList(screenId ?? Matrix.Common.DbScreen.HomeScreenParentId).ToList();
        }

        public int Write(int id, int parentId, int buildingID, string name, string background)
        {
            var screen = new DbScreen();
            // An update only changes description and background; parentId and buildingID are used
            // only when the screen is created.
            if (this.MatrixDb.GetScreen(ref screen, id))
            {
                screen.Description = name;
                screen.BackgroundImage = background;
                this.MatrixDb.WriteScreen(ref screen);
            }
            else
            {
                this.MatrixDb.NewScreen(ref screen, parentId, buildingID, name, background, string.Empty);
            }

            // After either branch the key is read from the record the ref call filled, so for a
            // new screen it is whatever key NewScreen left in it.
            return screen.ScreenKey;
        }

        public void UpdateLink(int id, int linkKey, string fileName)
        {
            var link = new DbScreenLink();
            if (this.MatrixDb.GetScreenLink(ref link, linkKey))
            {
                // A blank or whitespace file name removes the existing link rather than storing an
                // empty name.
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    this.MatrixDb.DeleteScreenLink(ref link);
                }
                else
                {
                    link.FileName = fileName;
                    this.MatrixDb.WriteScreenLink(ref link);
                }
            }
            else if (!string.IsNullOrWhiteSpace(fileName))
            {
                // With no existing link, a blank name does nothing and a non-blank one creates a
                // link on screen id.
                this.MatrixDb.NewScreenLink(ref link, id, fileName);
            }
        }

        public void AddScreenProperty(int id, string name, string value)
        {
            var property = new DbScreenProperty();
            // Unlike UpdateScreenProperty, name and value are passed on without trimming or blank
            // checks.
            this.MatrixDb.NewScreenProperty(ref property, name, value, id);
        }

        public void DeleteScreenProperty(int propertyId)
        {
            var property = new DbScreenProperty();
            if (this.MatrixDb.GetScreenProperty(ref property, propertyId))
            {
                this.MatrixDb.DeleteScreenProperty(ref property);
            }
        }

        public void UpdateScreenProperty(int propertyId, int screenId, string name, string value)
        {
            var property = new DbScreenProperty();
            if (this.MatrixDb.GetScreenProperty(ref property, propertyId))
            {
                // A blank name or value deletes the property; otherwise both are trimmed, so "
                // Color " is stored as "Color".
                if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value))
                {
                    this.MatrixDb.DeleteScreenProperty(ref property);
                }
                else
                {
                    property.PropertyName = name.Trim();
                    property.PropertyValue = value.Trim();
                    this.MatrixDb.WriteScreenProperty(ref property);
                }
            }
            else if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(value))
            {
                // A missing property is created only when both name and value are non-blank, again
                // trimmed.
                this.MatrixDb.NewScreenProperty(ref property, name.Trim(), value.Trim(), screenId);
            }
        }

        private DbScreenExtended CreateScreenExtended(DbScreen screen)
        {
            var extended = new DbScreenExtended(screen);

            extended.Properties.AddRange(this.MatrixDb.GetScreenPropertyList(screen.ScreenKey).ToList());

            var linkList = this.MatrixDb.GetScreenLinkList(screen.ScreenKey).ToList();
            // Zero links and more than one link both leave ScreenLink null; only a single link is
            // attached.
            if (linkList.Count == 1)
            {
                extended.ScreenLink = linkList[0];
            }

            return extended;
        }
    }

    internal sealed class DbScreenExtended
    {
        public ICollection<DbScreenProperty> Properties { get; } = new List<DbScreenProperty>();

        public DbScreenExtended(DbScreen screen)
        {
            // Only the key is copied from the screen; no other DbScreen field is kept.
            this.ScreenId = screen.ScreenKey;
        }

        public int ScreenId { get; }
        public DbScreenLink? ScreenLink { get; set; }
    }
}

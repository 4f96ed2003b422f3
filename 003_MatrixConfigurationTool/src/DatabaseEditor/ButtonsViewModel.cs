/*
 * Edits screen buttons in a grid and writes the changed ones back to the database in two passes.
 * LoadInternal reads the screen choices into Screens, which the ButtonViewModel rows use for their
 * Screen selection. Save walks the Icon table first and then the IconScreen table. In each pass it
 * matches every record's IconKey against the dirty buttons and leaves all other records as they
 * were.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// A grid of buttons (Icon rows placed through IconScreen). Saving writes caption, image and the
    /// association of each changed button to Icon, and its screen and size to IconScreen.
    /// </summary>
    internal abstract class ButtonsViewModel<T> : ItemCollectionViewModel<T>
        where T : ButtonViewModel
    {
        protected ButtonsViewModel(DaoDatabase database, SystemFileLocator fileLocator, IFileDialog2 fileDialog, string name)
            : base(database, name)
        {
            FileLocator = fileLocator;
            FileDialog = fileDialog;
        }

        protected SystemFileLocator FileLocator { get; }

        protected IFileDialog2 FileDialog { get; }

        /// <summary>
        /// Null until LoadInternal runs, which Load calls after the columns are set.
        /// </summary>
        protected IReadOnlyCollection<SelectorViewModel> Screens { get; private set; }

        /// <summary>Loads the screens the buttons can be placed on.</summary>
        protected override void LoadInternal()
        {
            Screens = Database.GetSelectors("SELECT * FROM [BaseScreen]", "ScreenKey", "Description");
        }

        /// <summary>Writes the key that ties the button to what it works on.</summary>
        protected abstract void UpdateIconAssociation(DaoDatabaseBulkOperation updater, T icon);

        protected override void Save()
        {
            using (var updater = new DaoDatabaseBulkOperation(Database.FilePath, MatrixDb.MatDBPwd))
            {
                // Only dirty buttons are written, and ToDictionary throws if two of them share an
                // Id.
                var buttonsById = this.Where(button => button.IsDirty).ToDictionary(button => button.Id);

                updater.BeginUpdate("Icon");
                while (!updater.IsEndOfFile)
                {
                    var button = buttonsById.GetValueOrDefault((int)updater.GetValue("IconKey"));
                    if (button != null)
                    {
                        updater.BeginEditRecord();
                        updater.SetValue("Caption", button.Caption.Value);
                        updater.SetValue("FilePath", button.Icon.Value);
                        // This runs inside the open edit, so the key a derived class writes goes
                        // into the same record as the caption and the image.
                        UpdateIconAssociation(updater, button);
                        updater.EndRecord();
                    }

                    // Every record is advanced past, edited or not, so the loop reaches the end of
                    // the table.
                    updater.MoveNext();
                }
                updater.EndUpdate();

                updater.BeginUpdate("IconScreen");
                while (!updater.IsEndOfFile)
                {
                    var button = buttonsById.GetValueOrDefault((int)updater.GetValue("IconKey"));
                    if (button != null)
                    {
                        // The height keeps the icon's proportions.
                        var width = (double)updater.GetValue("IconWidth");
                        // For example, a stored size of 40 by 20 with a new width of 60 gives a
                        // height of 20 * 60 / 40 = 30. A stored width of 0 leaves the height as it
                        // was.
                        var height = (double)updater.GetValue("IconHeight");
                        updater.BeginEditRecord();
                        // A button with no screen selected is placed on the home screen.
                        updater.SetValue("ScreenKey", button.Screen.Value?.Id ?? DbScreen.HomeScreenId);
                        updater.SetValue("IconWidth", button.IconWidth.DoubleValue);
                        updater.SetValue("IconHeight", width > 0 ? height * button.IconWidth.DoubleValue / width : height);
                        updater.EndRecord();
                    }

                    updater.MoveNext();
                }
                updater.EndUpdate();
            }
        }
    }
}

/*
 * Migrates the legacy campus onto the existing home screen of the new system rather than adding a
 * screen. When the campus has an image extension and its floorplan image exists, the image is
 * copied into the working system's backgrounds, and its file name becomes the home screen
 * background; otherwise the background is an empty string. The returned conversion carries the
 * home screen, whose key later building screens are created with.
 */
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.IncidentMonitorDataMigration
{
  internal sealed class CampusMigrator
  {
    public CampusMigrator(IncidentMonitorDb incidentMonitorDb, MatrixDbAccessor matrixDb, MatrixSystemDirectory matrixSystemDirectory, IncidentMonitorDataDirectory incidentMonitorDataDirectory)
    {
      IncidentMonitorDb = incidentMonitorDb;
      MatrixDb = matrixDb;
      MatrixSystemDirectory = matrixSystemDirectory;
      IncidentMonitorDataDirectory = incidentMonitorDataDirectory;
    }

    private IncidentMonitorDb IncidentMonitorDb { get; }
    private MatrixDbAccessor MatrixDb { get; }
    private MatrixSystemDirectory MatrixSystemDirectory { get; }
    private IncidentMonitorDataDirectory IncidentMonitorDataDirectory { get; }

    public CampusConversion Import()
    {
      var fvCampus = IncidentMonitorDb.GetCampus();

      var backgroundFileName = string.Empty;
      // Built as screen{Id}{extension}, so Id 3 with ".png" gives screen3.png in the floorplans
      // directory. The path is computed even when the extension is blank, but it is only used when
      // the check below passes.
      var legacyBackgroundPath = FileSystem.CombinePaths(IncidentMonitorDataDirectory.FloorplansDirectory, $"screen{fvCampus.Id}{fvCampus.ImageFileExtension}");
      // Stays null when no image is copied, and CampusConversion then reports it as
      // NewBackgroundFilePath.
      string newBackgroundImagePath = null;

      if(!string.IsNullOrWhiteSpace(fvCampus.ImageFileExtension) && MatrixSystemDirectory.FileExists(legacyBackgroundPath))
      {
        backgroundFileName = $"screen{fvCampus.Id}{fvCampus.ImageFileExtension}";

        newBackgroundImagePath = MatrixSystemDirectory.WorkingSystem.Backgrounds.GetFilePath(backgroundFileName);

        MatrixSystemDirectory.CopyFile(legacyBackgroundPath, newBackgroundImagePath, true);
      }

      var homeScreen = MatrixDb.GetHomeScreen();
      homeScreen.BackgroundImage = backgroundFileName;
      homeScreen.Description = fvCampus.Label;
      // The screen is written before its key is used for properties; it is passed by ref, so
      // WriteScreen can replace the local value before ScreenKey is read below.
      MatrixDb.WriteScreen(ref homeScreen);

      ImportCampusProperties(fvCampus, homeScreen.ScreenKey);

      return new CampusConversion(fvCampus, homeScreen, newBackgroundImagePath);
    }

    private void ImportCampusProperties(IncidentMonitorCampus fvCampus, int screen)
    {
      MatrixDb.AddScreenProperty(screen, "Street Address".Translate(), fvCampus.StreetAddress);
      MatrixDb.AddScreenProperty(screen, "City".Translate(), fvCampus.City);
      MatrixDb.AddScreenProperty(screen, "Postal Code".Translate(), fvCampus.PostalCode);
    }
  }

  /// <summary>
  /// Exposes the new screen key and the legacy campus id, alongside the copied background path,
  /// through IBackgroundImageConversion.
  /// </summary>
  internal sealed class CampusConversion : ImportConversion<IncidentMonitorCampus, DbScreen>, IBackgroundImageConversion
  {
    public CampusConversion(IncidentMonitorCampus legacy, DbScreen @new, string newBackgroundFilePath) : base(legacy, @new)
    {
      NewBackgroundFilePath = newBackgroundFilePath;
    }

    public string NewBackgroundFilePath { get; }
    public int NewScreenKey => New.ScreenKey;
    public int LegacyScreenId => Legacy.Id;
  }
}

/*
 * Runs the full migration of a legacy incident monitor data directory into a newly created Matrix
 * system. After verifying the source, it creates a uniquely named system under live data and sets
 * default floorplan colours. It then runs the individual migrators in a fixed order, where later
 * steps take the conversions returned by earlier ones. Outcomes inside the try block are reported
 * through ImportResult rather than thrown; errors raised before it propagate to the caller.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Data.Initialization;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using ColorTranslator = System.Drawing.ColorTranslator;

namespace Matrix.IncidentMonitorDataMigration
{
  internal sealed class IncidentMonitorDataMigrator
  {
    public IncidentMonitorDataMigrator(IMatrixFileSystem fileSystem)
    {
      FileSystem = fileSystem;
    }

    private IMatrixFileSystem FileSystem { get; }

    /// <summary>
    /// Returns a failed result, without creating anything, when the directory does not verify.
    /// </summary>
    public ImportResult Import(string incidentMonitorDataDirectoryPath)
    {
      var incidentMonitorDataDirectory = new IncidentMonitorDataDirectory(incidentMonitorDataDirectoryPath);

      if(!incidentMonitorDataDirectory.Verify())
      {
        return new ImportResult(false, "Invalid data source.".Translate());
      }

      // The N format gives 32 hex digits with no hyphens, so each run gets its own directory name.
      var systemName = $"System-{Guid.NewGuid():N}";

      var systemDirectory = new MatrixSystemDirectory(FileSystem.CreatePath(FileSystem.LiveData.Directory, systemName), FileSystem);

      new Creator(
          new Configuration(systemDirectory.WorkingSystem)
          .UseRandomSystemDescription()
          .IncludeAdminPasswordPrompt()
      ).Execute();

      var matrixDb = new MatrixDbAccessor(new MatrixDb(systemDirectory.WorkingSystem.MatrixDbFile));

      var matrixData = new MatrixDataFile(systemDirectory.WorkingSystem.MatrixDataFile);

      var data = matrixData.Read();

      // Colours are stored as Win32 integers; white and black are set and written back before any
      // migrator runs.
      data.FloorplanBackgroundColor = ColorTranslator.ToWin32(Color.White);
      data.FloorplanForegroundColor = ColorTranslator.ToWin32(Color.Black);

      matrixData.Write(data);

      // The wait cursor is reset in the finally block, so it is cleared on both success and
      // failure.
      Mouse.OverrideCursor = Cursors.Wait;

      try
      {
        var incidentMonitorDb = new IncidentMonitorDb(incidentMonitorDataDirectory.DatabaseFilePath);

        new SystemOptionsMigrator(incidentMonitorDb, matrixData).Import();

        // ToList runs each lazy migrator at once, so its records exist before the next step.
        // Networks feed gateways and devices, the campus feeds buildings, and buildings feed
        // floors. Floors together with the campus feed annotations, devices and the floorplan
        // update.
        var networkConversions = new NetworkSetMigrator(incidentMonitorDb, matrixDb).Import().ToList();

        new GatewaySetMigrator(incidentMonitorDb, matrixDb, networkConversions).Import();

        var campusConversion = new CampusMigrator(incidentMonitorDb, matrixDb, systemDirectory, incidentMonitorDataDirectory).Import();

        var buildingConversions = new BuildingSetMigrator(incidentMonitorDb, matrixDb, campusConversion).Import().ToList();

        var floorConversions = new FloorSetMigrator(matrixDb, systemDirectory, incidentMonitorDataDirectory, buildingConversions).Import().ToList();

        new AnnotationMigrator(incidentMonitorDb, systemDirectory, floorConversions, campusConversion).Import();

        var chemicalConversions = new ChemicalMigrator(incidentMonitorDb, matrixDb, systemDirectory, incidentMonitorDataDirectory).Import().ToList();

        var deviceConversions = new DeviceMigrator(incidentMonitorDb, matrixDb, networkConversions, buildingConversions, floorConversions, chemicalConversions, campusConversion).Import().ToList();

        new DeviceIconMigrator(incidentMonitorDb, systemDirectory, incidentMonitorDataDirectory, matrixDb).Import();

        new FloorplanUpdater(systemDirectory, floorConversions, campusConversion, deviceConversions).Upgrade();

        // The system is saved under the legacy campus label, and the returned file name goes into
        // the success message.
        var systemFileName = systemDirectory.SaveAs(campusConversion.Legacy.Label);

        return new ImportResult(true, "The new system has been created at %1".Translate(systemFileName));
      }
      catch(Exception exception)
      {
        // The exception is logged, but the caller only sees a generic translated message.
        LoggerProvider.Current.Log(exception);
        return new ImportResult(false, "An unknown error has occurred.".Translate());
      }
      finally
      {
        // matrixDb is created before the try block, so CleanUp runs on every path once setup has
        // succeeded.
        matrixDb.CleanUp();
        Mouse.OverrideCursor = null;
      }
    }
  }

  /// <summary>
  /// ErrorMessage holds the user-facing text for both outcomes, including the success message with
  /// the new system file name.
  /// </summary>
  internal sealed class ImportResult
  {
    public ImportResult(bool isSuccess, string errorMessage)
    {
      ErrorMessage = errorMessage;
      IsSuccess = isSuccess;
    }

    public bool IsSuccess { get; }
    public string ErrorMessage { get; }
  }
}

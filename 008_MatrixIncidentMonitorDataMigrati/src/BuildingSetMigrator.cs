/*
 * Creates a Matrix screen for each legacy building that passes an id check, then writes the
 * building's fixed fields and its contacts onto that screen as screen properties. Import is a lazy
 * iterator, so screens are added only as the caller enumerates it. Each result pairs a legacy
 * building with its new screen and a map from each stored contact to its screen property key.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.IncidentMonitorDataMigration
{
  internal sealed class BuildingSetMigrator
  {
    public BuildingSetMigrator(IncidentMonitorDb incidentMonitorDb, MatrixDbAccessor matrixDb, CampusConversion campusConversion)
    {
      IncidentMonitorDb = incidentMonitorDb;
      MatrixDb = matrixDb;
      this.CampusConversion = campusConversion;
    }

    private IncidentMonitorDb IncidentMonitorDb { get; }
    private MatrixDbAccessor MatrixDb { get; }

    private CampusConversion CampusConversion { get; }

    /// <summary>
    /// Relies on the campus conversion given to the constructor, whose screen key is passed to
    /// every new building screen. GetObjects is queried again for each building.
    /// </summary>
    public IEnumerable<BuildingConversion> Import()
    {
      foreach(var fvBuilding in IncidentMonitorDb.GetBuildings())
      {
        // True when at least one object from GetObjects has the same Id as this building;
        // buildings with no such match are skipped and get no screen.
        var hasDuplicateIds = !IncidentMonitorDb.GetObjects().All(fvObject => fvObject.Id != fvBuilding.Id);

        if(hasDuplicateIds)
        {
          var newScreen = MatrixDb.AddScreen(this.CampusConversion.New.ScreenKey, 0, fvBuilding.Label, string.Empty);

          var screenPropertyConverter = ImportBuildingProperties(fvBuilding, newScreen.ScreenKey);

          yield return new BuildingConversion(fvBuilding, newScreen, screenPropertyConverter);
        }
      }
    }

    /// <summary>
    /// Writes the properties as soon as it is called, not lazily, and returns a list holding only
    /// those contacts whose property was actually added, each paired with its new
    /// ScreenPropertyKey.
    /// </summary>
    public IEnumerable<KeyValuePair<IncidentMonitorBuilding.Contact, int>> ImportBuildingProperties(IncidentMonitorBuilding fvBuilding, int screen)
    {
      MatrixDb.AddScreenProperty(screen, "Street Address".Translate(), fvBuilding.StreetAddress);
      MatrixDb.AddScreenProperty(screen, "City".Translate(), fvBuilding.City);
      MatrixDb.AddScreenProperty(screen, "Postal Code".Translate(), fvBuilding.PostalCode);
      MatrixDb.AddScreenProperty(screen, "Commission Year".Translate(), fvBuilding.CommissionDate);
      // A missing occupant count becomes 0 and is written as text in the current culture, so a
      // null count is stored as "0".
      MatrixDb.AddScreenProperty(screen, "Occupants Per Day".Translate(), fvBuilding.DaytimeOccupantCount.GetValueOrDefault().ToString(CultureInfo.CurrentCulture));
      MatrixDb.AddScreenProperty(screen, "Occupants Per Night".Translate(), fvBuilding.NightTimeOccupantCount.GetValueOrDefault().ToString(CultureInfo.CurrentCulture));
      MatrixDb.AddScreenProperty(screen, "Primary Use".Translate(), fvBuilding.PrimaryUse);
      MatrixDb.AddScreenProperty(screen, "Hazardous Structures".Translate(), fvBuilding.HazardousStructures);
      MatrixDb.AddScreenProperty(screen, "General Information".Translate(), fvBuilding.GeneralInformation);
      MatrixDb.AddScreenProperty(screen, "Additional Information".Translate(), fvBuilding.AdditionalInformation);

      var contactToScreenPropertyMap = new List<KeyValuePair<IncidentMonitorBuilding.Contact, int>>();

      foreach(var contact in fvBuilding.Contacts)
      {
        var contactPair = ContactImporter.Import(contact);

        var addedProperty = MatrixDb.AddScreenProperty(screen, contactPair.Key, contactPair.Value);

        // AddScreenProperty returns a nullable; when it is empty, the contact is left out of the
        // returned map.
        if(addedProperty.HasValue)
        {
          contactToScreenPropertyMap.Add(new KeyValuePair<IncidentMonitorBuilding.Contact, int>(contact, addedProperty.Value.ScreenPropertyKey));
        }
      }

      return contactToScreenPropertyMap;
    }
  }

  /// <summary>
  /// Bundles a legacy building with its new screen and the contact-to-property-key pairs, for use
  /// by later migration steps.
  /// </summary>
  internal sealed class BuildingConversion : ImportConversion<IncidentMonitorBuilding, DbScreen>
  {
    public BuildingConversion(IncidentMonitorBuilding legacy, DbScreen @new, IEnumerable<KeyValuePair<IncidentMonitorBuilding.Contact, int>> contacts) : base(legacy, @new)
    {
      ImportedContacts = contacts;
    }

    public IEnumerable<KeyValuePair<IncidentMonitorBuilding.Contact, int>> ImportedContacts { get; }
  }
}

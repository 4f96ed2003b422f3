/*
 * Builds, under a given root, a legacy campus folder for the migration tests and returns that
 * root. It makes Floorplans, Resources and Datasheets, three 8x8 bitmaps, and an Access database
 * at data\<last segment of root>\fit.mdb whose tables it creates and fills. Tests then change one
 * part, such as inserting more Object rows or deleting Floorplans or fit.mdb, to check how the
 * import handles it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Matrix.Common.Db;

namespace Matrix.Tests.IncidentMonitorDataMigration
{
    /// <summary>
    /// A small Incident Monitor campus folder: Floorplans, Resources, Datasheets and
    /// data\&lt;folder&gt;\fit.mdb with the tables that IncidentMonitorDb reads. The campus has two
    /// NFN networks (and a CCTV one that is not carried over), a gateway, a building with two
    /// floors, a detector, a multi-level stair, a HAZMAT area, an annotation and a chemical.
    /// </summary>
    internal static class LegacyDataFolder
    {
        /// <summary>
        /// The root need not exist, because CreateDirectory makes it together with each subfolder.
        /// </summary>
        public static string Create(string root)
        {
            foreach (var folder in new[] { "Floorplans", "Resources", "Datasheets" })
                Directory.CreateDirectory(Path.Combine(root, folder));
            // The migration tests look for these file names among the new system's backgrounds and
            // device icons.
            Bitmap(Path.Combine(root, "Floorplans", "screen1.bmp"));
            Bitmap(Path.Combine(root, "Floorplans", "screen2.bmp"));
            Bitmap(Path.Combine(root, "Resources", "smoke.bmp"));

            // The folder is named after the root's last segment, so a root of ...\Legacy\North
            // gives data\North\fit.mdb.
            var data = Path.Combine(root, "data", Path.GetFileName(root));
            Directory.CreateDirectory(data);
            // The internal constructor that makes a new file, as only the schema code does.
            using (var db = new DaoDatabase(Path.Combine(data, "fit.mdb"), null, false, true))
            {
                db.Execute("CREATE TABLE [Network] (NetworkKey INTEGER, NetworkType TEXT, Description TEXT)");
                // Sets up two NFN networks and one RECCTV network with key 3, which the migration
                // is expected to leave out.
                db.Execute("INSERT INTO [Network] VALUES (1, 'NFN', 'North Network'), (2, 'NFN', 'South Network'), (3, 'RECCTV', 'Cameras')");
                db.Execute("CREATE TABLE [BaseGateway] (GatewayKey INTEGER, NetworkKey INTEGER, IPAddress TEXT)");
                // Gateway 1 belongs to South Network (key 2) and gateway 2 to the RECCTV network,
                // so only one gateway should survive the import.
                db.Execute("INSERT INTO [BaseGateway] VALUES (1, 2, '10.0.0.2'), (2, 3, '10.0.0.3')");
                db.Execute("CREATE TABLE [Campus] (Id SHORT, Label TEXT, address_streetAddress TEXT, address_city TEXT, address_postalCode TEXT, image_path TEXT, SystemMode INTEGER, TimeSync TEXT, IS22Unit BIT)");
                db.Execute("INSERT INTO [Campus] VALUES (1, 'North Campus', '1 Main Street', 'Springfield', '12345', '.bmp', 2, '10.0.0.9', 0)");

                // Each of the 12 steps adds six columns, each beginning with a comma, so the 72
                // contact columns follow hazmatData_fileRef directly.
                var contacts = string.Concat(Enumerable.Range(1, 12).Select(i => $", ContactUse{i} BIT, ContactLabel{i} TEXT, ContactName{i} TEXT, ContactPhone{i} TEXT, ContactAlternatePhone{i} TEXT, ContactEdit{i} BIT"));
                db.Execute("CREATE TABLE [Building] (Id TEXT, SiteId INTEGER, Label TEXT, address_streetAddress TEXT, address_city TEXT, address_postalCode TEXT, commissioningDate TEXT, primaryUse TEXT, numberOfDaytimeOccupants INTEGER, numberOfNighttimeOccupants INTEGER, hazardousStructures TEXT, generalInformation TEXT, AdditionalInformation TEXT, hazmatData_fileRef TEXT" + contacts + ")");
                // Only the first contact is filled; the other columns stay NULL.
                db.Execute("INSERT INTO [Building] (Id, SiteId, Label, address_streetAddress, primaryUse, numberOfDaytimeOccupants, ContactUse1, ContactLabel1, ContactName1, ContactPhone1, ContactAlternatePhone1) VALUES ('B1', 1, 'Main Hall', '2 Main Street', 'Offices', 120, 1, 'Security', 'John', '555-1234', '555-9999')");
                db.Execute("CREATE TABLE [Floor] (Id INTEGER, BuildingId TEXT, label TEXT, description TEXT, image_path TEXT, floorLevel INTEGER)");
                // Both floors belong to building B1; floor 3 has a NULL image_path.
                db.Execute("INSERT INTO [Floor] VALUES (2, 'B1', 'G', 'Ground', '.bmp', 1), (3, 'B1', '1', 'Upper', NULL, 2)");
                db.Execute("CREATE TABLE [Screen] (screennumber INTEGER, position INTEGER, title TEXT, returnscreen INTEGER, site TEXT, isFloor BIT, IsCampus BIT)");
                // Screen 1 is the campus; screens 2 and 3 are floors whose return screen is 1.
                db.Execute("INSERT INTO [Screen] VALUES (1, 1, 'North Campus', NULL, '1', 0, 1), (2, 2, 'Ground', 1, '1', 1, 0), (3, 3, 'Upper', 1, '1', 1, 0)");
                db.Execute("CREATE TABLE [Object] (objectid TEXT, screennumber INTEGER, image TEXT, label TEXT, locationLabel TEXT, [top] INTEGER, [left] INTEGER, width INTEGER, height INTEGER, objectType TEXT, objectClass TEXT, data TEXT)");
                // Each object sits on a screen by screennumber. The detector's data is three
                // space-separated fields. The others use key|value pairs, with a quoted comma list
                // of floors for the stairs and a chemical name that matches the row at 342.
                db.Execute("INSERT INTO [Object] VALUES "
                    + "('B1', 1, NULL, 'Main Hall', NULL, 100, 200, 300, 400, 'Building', '5', ''), "
                    + "('D1', 2, NULL, 'Smoke', 'Lobby detector', 1000, 2000, 300, 300, 'SmokeDetector', '1', '123456 7 2'), "
                    + "('S1', 2, NULL, 'Stairs', 'East stairs', 500, 500, 300, 300, 'Stairs', '2', 'FloorAccess|\"2,3\"'), "
                    + "('H1', 3, NULL, 'Store', 'Solvent store', 700, 700, 300, 300, 'HAZMATArea', '3', 'HazardousChemical.ChemicalName|Acetone|Location.RoomType|Storage'), "
                    + "('A1', 2, NULL, 'Exit', '10', 3000, 3000, 200, 60, 'Annotation', '3', 'Annotation.FontName|Arial|Annotation.Orientation|horizontal')");
                db.Execute("CREATE TABLE [ObjectType] (id TEXT, label TEXT, ObjectClass INTEGER, image TEXT)");
                // The image name smoke ties the SmokeDetector type to Resources\smoke.bmp, which
                // the test expects as the smoke default icon.
                db.Execute("INSERT INTO [ObjectType] VALUES ('SmokeDetector', 'Smoke Detector', 1, 'smoke')");
                db.Execute("CREATE TABLE [Event] (EventType TEXT, OpenDoor BIT, MakeSound BIT)");
                db.Execute("INSERT INTO [Event] VALUES ('Fire', 1, 1)");
                db.Execute("CREATE TABLE [Version] (VersionNo DOUBLE, RevisionNo INTEGER)");
                db.Execute("INSERT INTO [Version] VALUES (3.5, 0)");
                db.Execute("CREATE TABLE [Hazardous Chemical] (id TEXT, Label TEXT, Health TEXT, Flammability TEXT, Reactivity TEXT, Special TEXT, CorrosiveToxic BIT, DatasheetPath TEXT, FileSize INTEGER)");
                // The test expects health 1, flammability 3, the oxidizer and avoid-water flags
                // from the Special list, and the combustion-toxic flag from CorrosiveToxic.
                db.Execute("INSERT INTO [Hazardous Chemical] VALUES ('C1', 'Acetone', '1', '3', '0', 'HazardousChemical.Special|\"OXY,NONW\"', 1, NULL, NULL)");
            }
            return root;
        }

        /// <summary>
        /// Saves a blank 8x8 bitmap in BMP format; the using block disposes the Bitmap once it is
        /// written.
        /// </summary>
        private static void Bitmap(string path)
        {
            using (var bitmap = new Bitmap(8, 8))
                bitmap.Save(path, ImageFormat.Bmp);
        }
    }
}

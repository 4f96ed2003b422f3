/*
 * Loads the tables of an Incident Monitor database file into in-memory, keyed collections and
 * exposes them through Get methods. IncidentMonitorDb opens one IDatabase for the file and hands
 * it to a cache object per table; each cache subclass supplies ReadFromDB, which walks a "SELECT
 * *" recordset into plain entity objects, and GetKey, which names the lookup key. Lookups by id go
 * to the cache's Get, and the list methods return the cache itself as an enumerable. The building
 * cache also receives the owning IncidentMonitorDb so that its Link step can attach each
 * building's floors from the floor cache. KeyValueFieldData separately splits pipe-delimited text
 * into keys that map to comma-separated values.
 */
namespace Matrix.Common.Db
{
    using System;
    using System.Collections.Generic;
    using System.Linq;



    /// <summary>Represents the properties for the Gateway table.</summary>
    internal sealed class IncidentMonitorGateway
    {
        public int Id { get; set; }

        /// <summary>
        /// Filled from the NetworkKey column, the same column the network cache uses as its key, so
        /// GetNetwork(gateway.NetworkId) finds the gateway's network row.
        /// </summary>
        public int NetworkId { get; set; }

        public string IpAddress { get; set; }
    }


    /// <summary>Represents the properties for the Network table.</summary>
    internal sealed class IncidentMonitorNetwork
    {
        internal const string NfnNetworkType = "NFN";

        internal const string RapidEyeCctvNetworkType = "RECCTV";

        public int Id { get; set; }

        public string NetworkType { get; set; }

        public string Description { get; set; }
    }


    /// <summary>Represents the properties for the Object table.</summary>
    internal sealed class IncidentMonitorObject
    {
        /// <summary>
        /// Filled from the objectid column and used as the object cache's lookup key.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Filled from the Object table's screennumber column, the same column that supplies
        /// IncidentMonitorScreen.Id, so a non-null value can be passed to GetScreen.
        /// </summary>
        public int? ScreenId { get; set; }

        public string IconImageFile { get; set; }

        public string Label { get; set; }

        public string LocationLabel { get; set; }

        public int? Left { get; set; }

        public int? Top { get; set; }

        public int? Width { get; set; }

        public int? Height { get; set; }

        public string ObjectType { get; set; }

        public string ObjectClass { get; set; }

        public string Data { get; set; }
    }


    /// <summary>
    /// Represents the properties for the ObjectType table from RapidEye.
    /// </summary>
    internal sealed class IncidentMonitorObjectType
    {
        public string Id { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// Read as an integer here, while IncidentMonitorObject.ObjectClass comes from the Object
        /// table as text, so comparing the two needs a conversion.
        /// </summary>
        public int? ObjectClass { get; set; }

        public string Image { get; set; }
    }


    /// <summary>Represents the properties for the Campus table.</summary>
    internal sealed class IncidentMonitorCampus
    {
        public int Id { get; set; }

        public string Label { get; set; }

        public string StreetAddress { get; set; }

        public string City { get; set; }

        public string PostalCode { get; set; }

        public string ImageFileExtension { get; set; }

        public int? SystemMode { get; set; }

        public string TimeServer { get; set; }

        public bool Is22Inch { get; set; }
    }


    /// <summary>Represents the properties for the Building table.</summary>
    internal sealed class IncidentMonitorBuilding
    {
        public string Id { get; set; }

        public int? SiteId { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// Getter-only and created empty with each building; the building cache's ReadFromDB then
        /// appends exactly 12 entries, one per numbered contact column set, whether or not a slot
        /// is marked as used.
        /// </summary>
        public IList<Contact> Contacts { get; } = new List<Contact>();

        public string StreetAddress { get; set; }

        public string City { get; set; }

        public string PostalCode { get; set; }

        public string CommissionDate { get; set; }

        public string PrimaryUse { get; set; }

        public int? DaytimeOccupantCount { get; set; }

        public int? NightTimeOccupantCount { get; set; }

        public string HazardousStructures { get; set; }

        public string GeneralInformation { get; set; }

        public string AdditionalInformation { get; set; }

        public string HazmatData { get; set; }

        /// <summary>
        /// Stays null until the building cache's Link runs and assigns the list of floors whose
        /// BuildingId equals this Id.
        /// </summary>
        public IList<IncidentMonitorFloor> Floors { get; set; }


        /// <summary>
        /// One numbered contact slot from a Building row, built from the ContactUseN,
        /// ContactLabelN, ContactNameN, ContactPhoneN, ContactAlternatePhoneN and ContactEditN
        /// columns.
        /// </summary>
        public sealed class Contact
        {
            public bool IsUsed { get; set; }

            public string Label { get; set; }

            public string Name { get; set; }

            public string PhoneNumber { get; set; }

            public string AlternatePhoneNumber { get; set; }

            public bool IsEdit { get; set; }
        }
    }


    /// <summary>Represents the properties for the Floor table.</summary>
    internal sealed class IncidentMonitorFloor
    {
        public int Id { get; set; }

        /// <summary>
        /// Compared with IncidentMonitorBuilding.Id in the building cache's Link using string ==,
        /// which is ordinal and case-sensitive, so "B1" and "b1" are different buildings.
        /// </summary>
        public string BuildingId { get; set; }

        public string ElevatorLabel { get; set; }

        public string Description { get; set; }

        public string BackgroundImageFileExtension { get; set; }

        public int? Level { get; set; }
    }


    /// <summary>Represents the properties for the Screen table.</summary>
    internal sealed class IncidentMonitorScreen
    {
        /// <summary>
        /// Fixed dimensions shared by every screen; they are not read from the Screen table and are
        /// not part of the per-row data.
        /// </summary>
        public static readonly int Height = 7800;

        public static readonly int Width19 = 9324;

        public static readonly int Width22 = 15320;

        /// <summary>
        /// Filled from the screennumber column, which is also the key that GetScreen looks up.
        /// </summary>
        public int Id { get; set; }

        public int? Position { get; set; }

        public string Title { get; set; }

        public int? ReturnScreen { get; set; }

        public string Site { get; set; }

        public bool IsFloor { get; set; }

        public bool IsCampus { get; set; }
    }


    /// <summary>
    /// One row of the Event table; its cache uses Name, read from the EventType column, as the key.
    /// </summary>
    internal sealed class IncidentMonitorEventType
    {
        public string Name { get; set; }

        public bool CanOpenDoor { get; set; }

        public bool IsAudible { get; set; }
    }


    /// <summary>
    /// Built from only the first row of the Version table; when the table is empty, the version
    /// cache's ReadFromDB returns null instead.
    /// </summary>
    internal sealed class IncidentMonitorVersion
    {
        public double? VersionNumber { get; set; }

        public int? RevisionNumber { get; set; }
    }


    /// <summary>
    /// One row of the Hazardous Chemical table, keyed in its cache by Id, which is read from the id
    /// column.
    /// </summary>
    internal sealed class IncidentMonitorHazardousChemical
    {
        public string Id { get; set; }

        public string Label { get; set; }

        public string Health { get; set; }

        public string Flammability { get; set; }

        public string Reactivity { get; set; }

        public string Special { get; set; }

        public bool IsCorrosiveToxic { get; set; }

        public string DatasheetFilePath { get; set; }

        public int? DatasheetFileSize { get; set; }
    }


    /// <summary>
    /// Owns the single database connection and every table cache built on it; disposing this object
    /// disposes that connection.
    /// </summary>
    internal sealed class IncidentMonitorDb : IDisposable
    {
        public IncidentMonitorDb(string path)
        {
            // Every cache except the building cache gets this same IDatabase, and the building
            // cache reaches it through the outer object, so all table reads share one connection.
            Db = new AdoDatabase(path, null);

            try
            {
                GatewayCache = new IncidentMonitorGatewayDbCache(Db);
                NetworkCache = new IncidentMonitorNetworkDbCache(Db);
                CampusCache = new IncidentMonitorCampusDbCache(Db);
                // Receives the whole object rather than Db because its Link step reads floors
                // through GetFloors; FloorCache is assigned only on the next line, so floors are
                // reachable through this object only after that assignment.
                BuildingCache = new IncidentMonitorBuildingDbCache(this);
                FloorCache = new IncidentMonitorFloorDbCache(Db);
                ScreenCache = new IncidentMonitorScreenDbCache(Db);
                ObjectCache = new IncidentMonitorObjectDbCache(Db);
                EventTypeCache = new IncidentMonitorEventTypeDbCache(Db);
                VersionCache = new IncidentMonitorVersionDbCache(Db);
                HazardousChemicalCache = new IncidentMonitorHazardousChemicalDbCache(Db);
                ObjectTypeCache = new IncidentMonitorObjectTypeCache(Db);
            }
            catch
            {
                // Dispose the connection to avoid database file locking issues.
                Db.Dispose();
                // A bare throw rethrows the original exception with its stack trace intact after
                // the connection has been released.
                throw;
            }
        }


        /// <summary>
        /// Shared by all caches and released only by Dispose.
        /// </summary>
        private IDatabase Db { get; }

        // Internal entity cache collections used by the Get...() methods.

        private IncidentMonitorGatewayDbCache GatewayCache { get; }

        private IncidentMonitorNetworkDbCache NetworkCache { get; }

        private IncidentMonitorCampusDbCache CampusCache { get; }

        private IncidentMonitorBuildingDbCache BuildingCache { get; }

        private IncidentMonitorFloorDbCache FloorCache { get; }

        private IncidentMonitorScreenDbCache ScreenCache { get; }

        private IncidentMonitorObjectDbCache ObjectCache { get; }

        private IncidentMonitorObjectTypeCache ObjectTypeCache { get; }

        private IncidentMonitorEventTypeDbCache EventTypeCache { get; }

        private IncidentMonitorVersionDbCache VersionCache { get; }

        private IncidentMonitorHazardousChemicalDbCache HazardousChemicalCache { get; }

        // Get... methods to retrieve specific entities.

        public IncidentMonitorGateway GetGateway(int id) =>
            GatewayCache.Get(id);

        /// <summary>
        /// Gateways and networks share the NetworkKey value, so this resolves
        /// IncidentMonitorGateway.NetworkId.
        /// </summary>
        public IncidentMonitorNetwork GetNetwork(int id) =>
            NetworkCache.Get(id);

        /// <summary>
        /// Returns the first campus in the cache's enumeration order, or null when the Campus table
        /// has no rows.
        /// </summary>
        public IncidentMonitorCampus GetCampus() =>
            CampusCache.FirstOrDefault();

        /// <summary>
        /// Buildings returned here carry the Floors list that the building cache's Link assigns.
        /// </summary>
        public IncidentMonitorBuilding GetBuildilng(string id) =>
            BuildingCache.Get(id);

        public IncidentMonitorFloor GetFloor(int id) =>
            FloorCache.Get(id);

        public IncidentMonitorScreen GetScreen(int id) =>
            ScreenCache.Get(id);

        public IncidentMonitorObject GetObject(string id) =>
            ObjectCache.Get(id);

        public IncidentMonitorObjectType GetObjectType(string id) =>
            ObjectTypeCache.Get(id);

        public IncidentMonitorEventType GetEventType(string id) =>
            EventTypeCache.Get(id);

        /// <summary>
        /// Resolves to the single record read from the Version table, which is null when that table
        /// is empty.
        /// </summary>
        public IncidentMonitorVersion GetVersion() =>
            VersionCache.Get();

        public IncidentMonitorHazardousChemical GetHazardousChemical(string id) =>
            HazardousChemicalCache.Get(id);

        // Get... methods to retrieve entity enumerables.

        public IEnumerable<IncidentMonitorGateway> GetGateways() =>
            GatewayCache;

        /// <summary>
        /// Each list method returns the cache object itself rather than a copy, so callers
        /// enumerate the cached entities directly.
        /// </summary>
        public IEnumerable<IncidentMonitorNetwork> GetNetworks() =>
            NetworkCache;

        public IEnumerable<IncidentMonitorBuilding> GetBuildings() =>
            BuildingCache;

        public IEnumerable<IncidentMonitorFloor> GetFloors() =>
            FloorCache;

        public IEnumerable<IncidentMonitorScreen> GetScreens() =>
            ScreenCache;

        public IEnumerable<IncidentMonitorObject> GetObjects() =>
            ObjectCache;

        public IEnumerable<IncidentMonitorObjectType> GetObjectTypes() =>
            ObjectTypeCache;

        public IEnumerable<IncidentMonitorEventType> GetEventTypes() =>
            EventTypeCache;

        public IEnumerable<IncidentMonitorHazardousChemical> GetHazardousChemicals() =>
            HazardousChemicalCache;

        #region Nested type: KeyValueFieldData

        /// <summary>
        /// Parses text of the form key|value|key|value, where each value may be a quoted,
        /// comma-separated list, and answers lookups by key.
        /// </summary>
        public sealed class KeyValueFieldData
        {
            /// <summary>
            /// Private, so Parse is the only way to create an instance.
            /// </summary>
            private KeyValueFieldData(Dictionary<string, string[]> propertyValueMap)
            {
                PropertyValueMap = propertyValueMap;
            }


            private Dictionary<string, string[]> PropertyValueMap { get; }

            /// <summary>
            /// Returns the full value list for a key, or an empty array when the key is absent, so
            /// callers can iterate without a null check.
            /// </summary>
            public string[] GetValues(string key)
            {
                var value = PropertyValueMap.GetValueOrDefault(key, null);
                return value ?? new string[0];
            }

            /// <summary>
            /// Returns only the first value for a key; both a missing key and a key whose value
            /// list came out empty yield null.
            /// </summary>
            public string GetValue(string key)
            {
                var value = PropertyValueMap.GetValueOrDefault(key, null);
                if (value == null || value.Length == 0)
                {
                    return null;
                }
                return value[0];
            }

            /// <summary>
            /// Example: "a|\"1,2\"|b|3" splits into ["a", "\"1,2\"", "b", "3"], which gives a →
            /// ["1","2"] and b → ["3"]. A null data throws, because Split is called on it directly.
            /// </summary>
            public static KeyValueFieldData Parse(string data)
            {
                var data2 = new Dictionary<string, string[]>();

                // Empty pieces are dropped, so "a||b|c" becomes ["a","b","c"]. That count is odd,
                // so the whole string then yields an empty map.
                string[] fields = data.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                // With an odd number of pieces the key/value pairing is ambiguous, so nothing is
                // parsed and an empty map is returned. An empty string gives zero pieces and also
                // an empty map.
                if (fields.Length % 2 == 0)
                {
                    for (int i = 0; i < fields.Length; i += 2)
                    {
                        // Quotes are stripped before splitting on commas, and empty items are
                        // dropped, so a value of "\"\"" becomes an empty array. A key that appears
                        // twice makes Dictionary.Add throw ArgumentException.
                        data2.Add(fields[i], fields[i + 1].Replace("\"", string.Empty).Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                    }
                }
                // Always returns an instance, even when nothing was parsed.
                return new KeyValueFieldData(data2);
            }
        }

        #endregion

        #region Nested type: IncidentMonitorGatewayDbCache

        /// <summary>
        /// Loads the BaseGateway table, keyed by the GatewayKey column.
        /// </summary>
        private sealed class IncidentMonitorGatewayDbCache : DBCache<IncidentMonitorGateway, int>
        {
            public IncidentMonitorGatewayDbCache(IDatabase db)
                : base(db)
            {
            }


            /// <summary>
            /// Each ReadFromDB in this class follows the same pattern: read every row of one table
            /// into a list and close the recordset through using. The MoveNext call at the end of
            /// the loop is what advances toward IsEof; without it the loop never ends.
            /// </summary>
            protected override IEnumerable<IncidentMonitorGateway> ReadFromDB()
            {
                var gateways = new List<IncidentMonitorGateway>();
                using (var rs = Database.GetRecordset("SELECT * FROM [BaseGateway]"))
                {
                    while (!rs.IsEof)
                    {
                        // GatewayKey and NetworkKey are unboxed straight to int, so a stored value
                        // that is not a boxed int throws InvalidCastException.
                        gateways.Add(
                            new IncidentMonitorGateway
                            {
                                Id = (int)rs["GatewayKey"],
                                NetworkId = (int)rs["NetworkKey"],
                                IpAddress = GetString(rs["IPAddress"])
                            });

                        rs.MoveNext();
                    }
                }

                return gateways;
            }


            /// <summary>
            /// Supplies the value that Get(int) matches against.
            /// </summary>
            protected override int GetKey(IncidentMonitorGateway item) => item.Id;
        }

        #endregion

        #region Nested type: IncidentMonitorNetworkDbCache

        /// <summary>
        /// Loads the Network table, keyed by the NetworkKey column.
        /// </summary>
        private sealed class IncidentMonitorNetworkDbCache : DBCache<IncidentMonitorNetwork, int>
        {
            public IncidentMonitorNetworkDbCache(IDatabase db)
                : base(db)
            {
            }


            protected override IEnumerable<IncidentMonitorNetwork> ReadFromDB()
            {
                var cameras = new List<IncidentMonitorNetwork>();
                using (var rs = Database.GetRecordset("SELECT * FROM [Network]"))
                {
                    while (!rs.IsEof)
                    {
                        cameras.Add(
                            new IncidentMonitorNetwork
                            {
                                Id = (int)rs["NetworkKey"],
                                NetworkType = GetString(rs["NetworkType"]),
                                Description = GetString(rs["Description"])
                            });

                        rs.MoveNext();
                    }
                }

                return cameras;
            }

            protected override int GetKey(IncidentMonitorNetwork item) => item.Id;
        }

        #endregion

        #region Nested type: IncidentMonitorEventTypeDbCache

        /// <summary>
        /// Loads the Event table, keyed by the EventType text.
        /// </summary>
        private sealed class IncidentMonitorEventTypeDbCache : DBCache<IncidentMonitorEventType, string>
        {
            public IncidentMonitorEventTypeDbCache(IDatabase db)
                : base(db)
            {
            }


            protected override IEnumerable<IncidentMonitorEventType> ReadFromDB()
            {
                var eventTypes = new List<IncidentMonitorEventType>();
                using (var rs = Database.GetRecordset("SELECT * FROM [Event]"))
                {
                    while (!rs.IsEof)
                    {
                        // OpenDoor and MakeSound map to CanOpenDoor and IsAudible.
                        eventTypes.Add(
                            new IncidentMonitorEventType
                            {
                                Name = GetString(rs["EventType"]),
                                CanOpenDoor = GetBool(rs["OpenDoor"]),
                                IsAudible = GetBool(rs["MakeSound"])
                            });

                        rs.MoveNext();
                    }
                }

                return eventTypes;
            }

            /// <summary>
            /// Event types are looked up by their name string rather than by a numeric key.
            /// </summary>
            protected override string GetKey(IncidentMonitorEventType item) => item.Name;
        }

        #endregion

        #region Nested type: IncidentMonitorVersionDbCache

        /// <summary>
        /// Holds one record instead of a keyed collection, so it supplies only ReadFromDB and no
        /// GetKey.
        /// </summary>
        private sealed class IncidentMonitorVersionDbCache : SingleRecordDBCache<IncidentMonitorVersion>
        {
            public IncidentMonitorVersionDbCache(IDatabase db)
                : base(db)
            {
            }


            protected override IncidentMonitorVersion ReadFromDB()
            {
                using (var rs = Database.GetRecordset("SELECT * FROM [Version]"))
                {
                    // Only the first row is read; any later rows in the Version table are ignored.
                    if (!rs.IsEof)
                    {
                        return new IncidentMonitorVersion
                        {
                            VersionNumber = GetDouble(rs["VersionNo"]),
                            RevisionNumber = GetInt(rs["RevisionNo"])
                        };
                    }
                }

                // Reached when the Version table has no rows, so GetVersion can return null.
                return null;
            }
        }

        #endregion

        #region Nested type: IncidentMonitorHazardousChemicalDbCache

        /// <summary>
        /// Loads the Hazardous Chemical table, keyed by its id column.
        /// </summary>
        private sealed class IncidentMonitorHazardousChemicalDbCache : DBCache<IncidentMonitorHazardousChemical, string>
        {
            public IncidentMonitorHazardousChemicalDbCache(IDatabase db)
                : base(db)
            {
            }


            protected override IEnumerable<IncidentMonitorHazardousChemical> ReadFromDB()
            {
                var hazardousChemicals = new List<IncidentMonitorHazardousChemical>();
                // The square brackets let the table name contain a space.
                using (var rs = Database.GetRecordset("SELECT * FROM [Hazardous Chemical]"))
                {
                    while (!rs.IsEof)
                    {
                        hazardousChemicals.Add(
                            new IncidentMonitorHazardousChemical
                            {
                                Id = GetString(rs["id"]),
                                Label = GetString(rs["Label"]),
                                Health = GetString(rs["Health"]),
                                Flammability = GetString(rs["Flammability"]),
                                Reactivity = GetString(rs["Reactivity"]),
                                Special = GetString(rs["Special"]),
                                DatasheetFilePath = GetString(rs["DatasheetPath"]),
                                IsCorrosiveToxic = GetBool(rs["CorrosiveToxic"]),
                                DatasheetFileSize = GetInt(rs["FileSize"])
                            });

                        rs.MoveNext();
                    }
                }

                return hazardousChemicals;
            }

            /// <summary>
            /// The key is the text id column rather than a number.
            /// </summary>
            protected override string GetKey(IncidentMonitorHazardousChemical item) => item.Id;
        }

        #endregion

        #region Nested type: IncidentMonitorFloorDbCache

        /// <summary>
        /// Loads the Floor table, keyed by the integer Id column.
        /// </summary>
        private sealed class IncidentMonitorFloorDbCache : DBCache<IncidentMonitorFloor, int>
        {
            public IncidentMonitorFloorDbCache(IDatabase db)
                : base(db)
            {
            }


            protected override IEnumerable<IncidentMonitorFloor> ReadFromDB()
            {
                var floors = new List<IncidentMonitorFloor>();
                using (var rs = Database.GetRecordset("SELECT * FROM [Floor]"))
                {
                    while (!rs.IsEof)
                    {
                        // ElevatorLabel comes from the label column, and
                        // BackgroundImageFileExtension comes from image_path. Id is unboxed
                        // directly and must be a boxed int.
                        floors.Add(
                            new IncidentMonitorFloor
                            {
                                Id = (int)rs["Id"],
                                BuildingId = GetString(rs["BuildingId"]),
                                ElevatorLabel = GetString(rs["label"]),
                                Description = GetString(rs["description"]),
                                BackgroundImageFileExtension = GetString(rs["image_path"]),
                                Level = GetInt(rs["floorLevel"])
                            });

                        rs.MoveNext();
                    }
                }

                return floors;
            }

            protected override int GetKey(IncidentMonitorFloor item) => item.Id;
        }

        #endregion

        #region Nested type: IncidentMonitorObjectDbCache

        /// <summary>
        /// Loads the Object table, keyed by the objectid text.
        /// </summary>
        private sealed class IncidentMonitorObjectDbCache : DBCache<IncidentMonitorObject, string>
        {
            public IncidentMonitorObjectDbCache(IDatabase db)
                : base(db)
            {
            }


            protected override IEnumerable<IncidentMonitorObject> ReadFromDB()
            {
                var objects = new List<IncidentMonitorObject>();
                using (var rs = Database.GetRecordset("SELECT * FROM [Object]"))
                {
                    while (!rs.IsEof)
                    {
                        // Position and size (top, left, width, height) and screennumber are read
                        // into nullable ints; the type and class columns stay text.
                        objects.Add(
                            new IncidentMonitorObject
                            {
                                Id = GetString(rs["objectid"]),
                                ScreenId = GetInt(rs["screennumber"]),
                                IconImageFile = GetString(rs["image"]),
                                Label = GetString(rs["label"]),
                                LocationLabel = GetString(rs["locationLabel"]),
                                Top = GetInt(rs["top"]),
                                Left = GetInt(rs["left"]),
                                Width = GetInt(rs["width"]),
                                Height = GetInt(rs["height"]),
                                ObjectType = GetString(rs["objectType"]),
                                ObjectClass = GetString(rs["objectClass"]),
                                Data = GetString(rs["data"])
                            });

                        rs.MoveNext();
                    }
                }

                return objects;
            }

            protected override string GetKey(IncidentMonitorObject item) => item.Id;
        }

        #endregion

        #region Nested type: IncidentMonitorObjectTypeCache

        /// <summary>
        /// Loads the ObjectType table, keyed by its id text.
        /// </summary>
        private sealed class IncidentMonitorObjectTypeCache : DBCache<IncidentMonitorObjectType, string>
        {
            public IncidentMonitorObjectTypeCache(IDatabase db)
                : base(db)
            {
            }


            protected override IEnumerable<IncidentMonitorObjectType> ReadFromDB()
            {
                var objectTypes = new List<IncidentMonitorObjectType>();

                using (var rs = Database.GetRecordset("SELECT * FROM [ObjectType]"))
                {
                    while (!rs.IsEof)
                    {
                        objectTypes.Add(
                            new IncidentMonitorObjectType
                            {
                                Id = GetString(rs["id"]),
                                Label = GetString(rs["label"]),
                                ObjectClass = GetInt(rs["ObjectClass"]),
                                Image = GetString(rs["image"])
                            });

                        rs.MoveNext();
                    }
                }

                return objectTypes;
            }

            protected override string GetKey(IncidentMonitorObjectType item) => item.Id;
        }

        #endregion

        #region Nested type: IncidentMonitorCampusDbCache

        /// <summary>
        /// Loads the Campus table, keyed by Id, although GetCampus only ever returns the first row.
        /// </summary>
        private sealed class IncidentMonitorCampusDbCache : DBCache<IncidentMonitorCampus, int>
        {
            public IncidentMonitorCampusDbCache(IDatabase db)
                : base(db)
            {
            }


            protected override IEnumerable<IncidentMonitorCampus> ReadFromDB()
            {
                var campuses = new List<IncidentMonitorCampus>();
                using (var rs = Database.GetRecordset("SELECT * FROM [Campus]"))
                {
                    while (!rs.IsEof)
                    {
                        // Id is unboxed as short and then widened to int, so the column must hold
                        // a boxed short. TimeSync and IS22Unit are read through
                        // FindValueOrDefault, and the (string)null cast gives that call a typed
                        // default, since a bare null literal has no type.
                        campuses.Add(
                            new IncidentMonitorCampus
                            {
                                Id = (short)rs["Id"],
                                Label = GetString(rs["Label"]),
                                StreetAddress = GetString(rs["address_streetAddress"]),
                                City = GetString(rs["address_city"]),
                                PostalCode = GetString(rs["address_postalCode"]),
                                ImageFileExtension = GetString(rs["image_path"]),
                                SystemMode = GetInt(rs["SystemMode"]),
                                TimeServer = GetString(rs.FindValueOrDefault("TimeSync", (string)null)), // Optional column.
                                Is22Inch = GetBool(rs.FindValueOrDefault("IS22Unit", false))            // Optional column.
                            });

                        rs.MoveNext();
                    }
                }

                return campuses;
            }

            /// <summary>
            /// The short read from the Id column has already been widened, so the key is an int
            /// like the other numeric caches.
            /// </summary>
            protected override int GetKey(IncidentMonitorCampus item) => item.Id;
        }

        #endregion

        #region Nested type: IncidentMonitorBuildingDbCache

        /// <summary>
        /// Loads the Building table, keyed by the Id text, and also attaches floors to each
        /// building in Link.
        /// </summary>
        private sealed class IncidentMonitorBuildingDbCache : DBCache<IncidentMonitorBuilding, string>
        {
            /// <summary>
            /// Takes the outer object so it can use both its private Db, reachable from a nested
            /// class, and its GetFloors.
            /// </summary>
            public IncidentMonitorBuildingDbCache(IncidentMonitorDb db)
                : base(db.Db)
            {
                IncidentMonitorDb = db;
            }


            /// <summary>
            /// Kept only for Link, which needs the floor cache through this reference.
            /// </summary>
            private IncidentMonitorDb IncidentMonitorDb { get; }


            /// <summary>
            /// Each Building row holds the building fields plus 12 numbered groups of contact
            /// columns.
            /// </summary>
            protected override IEnumerable<IncidentMonitorBuilding> ReadFromDB()
            {
                var buildings = new List<IncidentMonitorBuilding>();
                using (var rs = Database.GetRecordset("SELECT * FROM [Building]"))
                {
                    while (!rs.IsEof)
                    {
                        var building = new IncidentMonitorBuilding
                        {
                            Id = GetString(rs["Id"]),
                            SiteId = GetInt(rs["SiteId"]),
                            Label = GetString(rs["Label"]),
                            StreetAddress = GetString(rs["address_streetAddress"]),
                            City = GetString(rs["address_city"]),
                            PostalCode = GetString(rs["address_postalCode"]),
                            CommissionDate = GetString(rs["commissioningDate"]),
                            PrimaryUse = GetString(rs["primaryUse"]),
                            DaytimeOccupantCount = GetInt(rs["numberOfDaytimeOccupants"]),
                            NightTimeOccupantCount = GetInt(rs["numberOfNighttimeOccupants"]),
                            HazardousStructures = GetString(rs["hazardousStructures"]),
                            GeneralInformation = GetString(rs["generalInformation"]),
                            AdditionalInformation = GetString(rs["AdditionalInformation"]),
                            HazmatData = GetString(rs["hazmatData_fileRef"])
                        };

                        // Runs i from 1 to 12, so the column names run from ...1 to ...12; for i =
                        // 3 the name column read is "ContactName3". A Building table missing any
                        // of these columns makes the indexer read of that name fail.
                        for (int i = 1; i <= 12; i++)
                        {
                            building.Contacts.Add(
                                new IncidentMonitorBuilding.Contact
                                {
                                    IsUsed = GetBool(rs[string.Format("ContactUse{0}", i)]),
                                    Label = GetString(rs[string.Format("ContactLabel{0}", i)]),
                                    Name = GetString(rs[string.Format("ContactName{0}", i)]),
                                    PhoneNumber = GetString(rs[string.Format("ContactPhone{0}", i)]),
                                    AlternatePhoneNumber = GetString(rs[string.Format("ContactAlternatePhone{0}", i)]),
                                    IsEdit = GetBool(rs[string.Format("ContactEdit{0}", i)])
                                });
                        }

                        // The building is added only after all 12 contacts have been appended, so
                        // every cached building has exactly 12 Contact entries.
                        buildings.Add(building);
                        rs.MoveNext();
                    }
                }

                return buildings;
            }


            protected override string GetKey(IncidentMonitorBuilding item) => item.Id;


            /// <summary>
            /// Assigns Floors on every loaded building by reading the floor cache through the
            /// owning IncidentMonitorDb, so FloorCache must already be assigned when this runs.
            /// </summary>
            protected override void Link()
            {
                // Assigned all floors related to the building.
                foreach (var building in this)
                {
                    // Scans every floor once per building, filtering with ordinal string equality.
                    // A building with no matching floors gets an empty list, and a floor whose
                    // BuildingId matches no building is attached to none.
                    building.Floors = IncidentMonitorDb.GetFloors().Where(floor => floor.BuildingId == building.Id).ToList();
                }
            }
        }

        #endregion

        #region Nested type: IncidentMonitorScreenDbCache

        /// <summary>
        /// Loads the Screen table, keyed by the screennumber column.
        /// </summary>
        private sealed class IncidentMonitorScreenDbCache : DBCache<IncidentMonitorScreen, int>
        {
            public IncidentMonitorScreenDbCache(IDatabase db)
                : base(db)
            {
            }

            protected override IEnumerable<IncidentMonitorScreen> ReadFromDB()
            {
                var screens = new List<IncidentMonitorScreen>();
                using (var rs = Database.GetRecordset("SELECT * FROM [Screen]"))
                {
                    while (!rs.IsEof)
                    {
                        // screennumber is unboxed directly to int, while the other numeric columns
                        // go through GetInt into nullable properties.
                        screens.Add(
                            new IncidentMonitorScreen
                            {
                                Id = (int)rs["screennumber"],
                                Position = GetInt(rs["position"]),
                                Title = GetString(rs["title"]),
                                ReturnScreen = GetInt(rs["returnscreen"]),
                                Site = GetString(rs["site"]),
                                IsFloor = GetBool(rs["isFloor"]),
                                IsCampus = GetBool(rs["IsCampus"])
                            });

                        rs.MoveNext();
                    }
                }

                return screens;
            }

            protected override int GetKey(IncidentMonitorScreen item) => item.Id;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases only the shared IDatabase; the caches still hold references to it, so any Get
        /// call after this goes to caches whose connection has been disposed.
        /// </summary>
        public void Dispose() => Db.Dispose();

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common.Db;

namespace Matrix.Common
{
    /// <summary>
    /// The system database, Matrix.mdb of a system folder: an SQLite file whose tables and fields
    /// keep the names that the suite's SQL uses (Network, BaseGateway, BaseScreen, DeviceLocations,
    /// MatrixDevice, Icon, IconScreen ...). New values are passed as parameters.
    /// </summary>
    public sealed class MatrixDb : IMatrixDB
    {
        public MatrixDb(string filePath)
        {
            Database = new DaoDatabase(filePath, MatDBPwd);
        }

        /// <summary>
        /// The configured database password. SQLite has no password, so the wrappers accept it and
        /// ignore it.
        /// </summary>
        public static string MatDBPwd => DecryptConfiguration.Decrypt("matrixDbPw");

        private DaoDatabase Database { get; }

        /// <summary>
        /// Makes the Matrix.mdb of a new system: creates the file with every table, the site
        /// network (1) and the home screen. On an existing file it adds only the tables and fields
        /// that are missing.
        /// </summary>
        public static void Create(string filePath)
        {
            using (var database = new DaoDatabase(filePath, MatDBPwd, false, true))
            {
                var definition = new DaoDatabaseDefinition(database);
                foreach (var table in GetSchema())
                {
                    if (!definition.HasTable(table.Name))
                    {
                        definition.AddTable(table);
                        continue;
                    }
                    foreach (var field in table.Fields.Where(f => !definition.HasField(table.Name, f.Name)))
                    {
                        definition.AddField(table.Name, field);
                    }
                }

                if (database.ExecuteScalar("SELECT COUNT(*) FROM [Network] WHERE [NetworkKey] = 1") is long networks && networks == 0)
                    database.ExecuteNonQuery("INSERT INTO [Network] ([NetworkKey], [Description], [AppType]) VALUES (1, @p0, 0)", "Site");
                if (database.ExecuteScalar("SELECT COUNT(*) FROM [BaseScreen] WHERE [ScreenKey] = @p0", DbScreen.HomeScreenId) is long screens && screens == 0)
                    database.ExecuteNonQuery("INSERT INTO [BaseScreen] ([ScreenKey], [ParentKey], [BuildingID], [Description], [BackgroundImage], [AutoId]) VALUES (@p0, @p1, 0, @p2, '', '')", DbScreen.HomeScreenId, DbScreen.HomeScreenParentId, "Home");
            }
        }

        private static IEnumerable<TableDefinition> GetSchema()
        {
            yield return Table("Network", Key("NetworkKey"), Text("Description"), Long("AppType"));
            yield return Table("BaseGateway", Key("GatewayKey"), Long("NetworkKey"), Text("IPAddress"));
            yield return Table("BaseScreen", Key("ScreenKey"), Long("ParentKey"), Long("BuildingID"), Text("Description"), Text("BackgroundImage"), Text("AutoId"));
            yield return Table("ScreenProperty", Key("ScreenPropertyKey"), Long("ScreenKey"), Text("PropertyName"), Memo("PropertyValue"));
            yield return Table("DeviceLocations", Key("LocationKey"), Long("Net"), Text("Node"), Text("Description"), Long("NodeType"));
            yield return Table("MatrixDevice", Key("DeviceKey"), Long("LocationKey"), Text("Point"), Text("Description"), Long("DeviceType"), Long("AutoNavigate"), Text("PointAlias"));
            yield return Table("Icon", Key("IconKey"), Text("FilePath"), Text("Caption"), Long("ChemicalKey"), Long("ScreenKey"), Long("MacroKey"), Long("AudioGroupKey"), Long("SmokeControlOperationId"), Long("ScreenPropertyScreenKey"));
            yield return Table("DeviceIcon", Long("IconKey"), Long("DeviceKey"));
            yield return Table("IconProperty", Key("IconPropertyKey"), Long("IconKey"), Text("PropertyName"), Memo("PropertyValue"));
            yield return Table("IconScreen", Long("IconKey"), Long("ScreenKey"), Double("IconLeft"), Double("IconTop"), Double("IconWidth"), Double("IconHeight"));
            yield return Table("IconScreenProperty", Long("IconKey"), Long("ScreenPropertyKey"));
            yield return Table("Chemical", Key("ChemicalKey"), Text("Name"), Long("HealthHazard"), Long("Flammability"), Long("Reactivity"), Text("File"), Text("CustomSpecialHazard"),
                YesNo("AvoidWater"), YesNo("IsOxidizer"), YesNo("IsSimpleAsphyxiant"), YesNo("IsCorrosive"), YesNo("IsPoisonous"), YesNo("IsCryogenic"), YesNo("IsRadioactive"), YesNo("IsAcid"), YesNo("IsAlkaline"), YesNo("IsCombustionToxic"));
            yield return Table("DefaultDeviceIcon", Long("DeviceTypeKey"), Text("IconPath"));
        }

        private static TableDefinition Table(string name, params FieldDefinition[] fields)
        {
            var table = new TableDefinition(name);
            foreach (var field in fields)
            {
                table.Fields.Add(field);
            }
            return table;
        }

        private static FieldDefinition Key(string name) => new FieldDefinition(name, FieldTypeDefinition.AUTOINCREMENT, true);

        private static FieldDefinition Long(string name) => new FieldDefinition(name, FieldTypeDefinition.LONGINTEGER, false) { DefaultValue = 0 };

        private static FieldDefinition Double(string name) => new FieldDefinition(name, FieldTypeDefinition.DOUBLE, false) { DefaultValue = 0 };

        private static FieldDefinition YesNo(string name) => new FieldDefinition(name, FieldTypeDefinition.YESNO, false) { DefaultValue = false };

        private static FieldDefinition Text(string name) => new FieldDefinition(name, FieldTypeDefinition.TEXT, false) { AllowZeroLength = true };

        private static FieldDefinition Memo(string name) => new FieldDefinition(name, FieldTypeDefinition.MEMO, false) { AllowZeroLength = true };

        #region Networks and gateways

        public bool NewNetwork(ref DbNetwork network, string description, int networkType)
        {
            network.NetworkNum = Database.Insert("INSERT INTO [Network] ([Description], [AppType]) VALUES (@p0, @p1)", description, networkType);
            network.Description = description;
            network.NetworkType = networkType;
            return true;
        }

        public bool GetGateway(ref DbGateway gateway, int networkNum, string ipAddress)
        {
            return Read(ref gateway, ReadGateway, "SELECT * FROM [BaseGateway] WHERE [NetworkKey] = @p0 AND [IPAddress] = @p1", networkNum, ipAddress);
        }

        public bool NewGateway(ref DbGateway gateway, int networkNum, string ipAddress)
        {
            gateway.GatewayKey = Database.Insert("INSERT INTO [BaseGateway] ([NetworkKey], [IPAddress]) VALUES (@p0, @p1)", networkNum, ipAddress);
            gateway.NetworkNum = networkNum;
            gateway.IPAddress = ipAddress;
            return true;
        }

        private static DbGateway ReadGateway(IRecordset rs) => new DbGateway
        {
            GatewayKey = (int)rs["GatewayKey"],
            NetworkNum = (int)rs["NetworkKey"],
            IPAddress = (string)rs["IPAddress"]
        };

        #endregion

        #region Screens

        public bool GetScreen(ref DbScreen screen, int screenKey)
        {
            return Read(ref screen, ReadScreen, "SELECT * FROM [BaseScreen] WHERE [ScreenKey] = @p0", screenKey);
        }

        public bool NewScreen(ref DbScreen screen, int parentKey, int buildingID, string description, string backgroundImage, string autoId)
        {
            screen.ScreenKey = Database.Insert(
                "INSERT INTO [BaseScreen] ([ParentKey], [BuildingID], [Description], [BackgroundImage], [AutoId]) VALUES (@p0, @p1, @p2, @p3, @p4)",
                parentKey, buildingID, description, backgroundImage, autoId);
            screen.ParentKey = parentKey;
            screen.BuildingID = buildingID;
            screen.Description = description;
            screen.BackgroundImage = backgroundImage;
            screen.AutoId = autoId;
            return true;
        }

        public bool WriteScreen(ref DbScreen screen)
        {
            return Database.ExecuteNonQuery(
                "UPDATE [BaseScreen] SET [ParentKey] = @p1, [BuildingID] = @p2, [Description] = @p3, [BackgroundImage] = @p4, [AutoId] = @p5 WHERE [ScreenKey] = @p0",
                screen.ScreenKey, screen.ParentKey, screen.BuildingID, screen.Description, screen.BackgroundImage, screen.AutoId) > 0;
        }

        public bool NewScreenProperty(ref DbScreenProperty property, string name, string value, int screenKey)
        {
            property.ScreenPropertyKey = Database.Insert("INSERT INTO [ScreenProperty] ([ScreenKey], [PropertyName], [PropertyValue]) VALUES (@p0, @p1, @p2)", screenKey, name, value);
            property.ScreenKey = screenKey;
            property.PropertyName = name;
            property.PropertyValue = value;
            return true;
        }

        private static DbScreen ReadScreen(IRecordset rs) => new DbScreen
        {
            ScreenKey = (int)rs["ScreenKey"],
            ParentKey = (int)rs["ParentKey"],
            BuildingID = (int)rs["BuildingID"],
            Description = (string)rs["Description"],
            BackgroundImage = (string)rs["BackgroundImage"],
            AutoId = (string)rs["AutoId"]
        };

        #endregion

        #region Nodes and devices

        public bool GetNode(ref DbNode node, int networkNum, string address)
        {
            return Read(ref node, ReadNode, "SELECT * FROM [DeviceLocations] WHERE [Net] = @p0 AND [Node] = @p1", networkNum, address);
        }

        public bool NewNode(ref DbNode node, int networkNum, string address, string description, int nodeType)
        {
            node.NodeKey = Database.Insert("INSERT INTO [DeviceLocations] ([Net], [Node], [Description], [NodeType]) VALUES (@p0, @p1, @p2, @p3)", networkNum, address, description, nodeType);
            node.NetworkNum = networkNum;
            node.Address = address;
            node.Description = description;
            node.NodeType = nodeType;
            return true;
        }

        public bool GetDevice(ref DbDevice device, int networkNum, string nodeAddress, string address)
        {
            return Read(ref device, ReadDevice,
                "SELECT [MatrixDevice].*, [DeviceLocations].[Net], [DeviceLocations].[Node] FROM [MatrixDevice] INNER JOIN [DeviceLocations] ON [DeviceLocations].[LocationKey] = [MatrixDevice].[LocationKey] WHERE [Net] = @p0 AND [Node] = @p1 AND [Point] = @p2",
                networkNum, nodeAddress, address);
        }

        /// <summary>The device's node must exist; without it nothing is added.</summary>
        public bool NewDevice(ref DbDevice device, int networkNum, string nodeAddress, string address, string description, int deviceType, int autoNavigate, string pointAlias)
        {
            var node = default(DbNode);
            if (!GetNode(ref node, networkNum, nodeAddress))
                return false;

            device.DeviceKey = Database.Insert(
                "INSERT INTO [MatrixDevice] ([LocationKey], [Point], [Description], [DeviceType], [AutoNavigate], [PointAlias]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                node.NodeKey, address, description, deviceType, autoNavigate, pointAlias);
            device.NodeKey = node.NodeKey;
            device.NetworkNum = networkNum;
            device.NodeAddress = nodeAddress;
            device.Address = address;
            device.Description = description;
            device.DeviceType = deviceType;
            device.AutoNavigate = autoNavigate;
            device.PointAlias = pointAlias;
            return true;
        }

        private static DbNode ReadNode(IRecordset rs) => new DbNode
        {
            NodeKey = (int)rs["LocationKey"],
            NetworkNum = (int)rs["Net"],
            Address = (string)rs["Node"],
            Description = (string)rs["Description"],
            NodeType = (int)rs["NodeType"]
        };

        private static DbDevice ReadDevice(IRecordset rs) => new DbDevice
        {
            DeviceKey = (int)rs["DeviceKey"],
            NodeKey = (int)rs["LocationKey"],
            NetworkNum = (int)rs["Net"],
            NodeAddress = (string)rs["Node"],
            Address = (string)rs["Point"],
            Description = (string)rs["Description"],
            DeviceType = (int)rs["DeviceType"],
            AutoNavigate = (int)rs["AutoNavigate"],
            PointAlias = (string)rs["PointAlias"]
        };

        #endregion

        #region Icons

        public bool NewIcon(ref DbIcon icon, string iconPath, string caption, int chemicalKey, int screenKey, int macroKey, int audioGroupKey, int smokeControlOperationId, int screenPropertyScreenKey)
        {
            icon = new DbIcon
            {
                IconPath = iconPath,
                Caption = caption,
                ChemicalKey = chemicalKey,
                ScreenKey = screenKey,
                MacroKey = macroKey,
                AudioGroupKey = audioGroupKey,
                SmokeControlOperationId = smokeControlOperationId,
                ScreenPropertyScreenKey = screenPropertyScreenKey
            };
            icon.IconKey = Database.Insert(
                "INSERT INTO [Icon] ([FilePath], [Caption], [ChemicalKey], [ScreenKey], [MacroKey], [AudioGroupKey], [SmokeControlOperationId], [ScreenPropertyScreenKey]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                iconPath, caption, chemicalKey, screenKey, macroKey, audioGroupKey, smokeControlOperationId, screenPropertyScreenKey);
            return true;
        }

        public bool WriteIcon(ref DbIcon icon)
        {
            return Database.ExecuteNonQuery(
                "UPDATE [Icon] SET [FilePath] = @p1, [Caption] = @p2, [ChemicalKey] = @p3, [ScreenKey] = @p4, [MacroKey] = @p5, [AudioGroupKey] = @p6, [SmokeControlOperationId] = @p7, [ScreenPropertyScreenKey] = @p8 WHERE [IconKey] = @p0",
                icon.IconKey, icon.IconPath, icon.Caption, icon.ChemicalKey, icon.ScreenKey, icon.MacroKey, icon.AudioGroupKey, icon.SmokeControlOperationId, icon.ScreenPropertyScreenKey) > 0;
        }

        /// <summary>The device must exist; without it nothing is added.</summary>
        public bool NewDeviceIcon(ref DbDeviceIcon deviceIcon, int iconKey, int networkNum, string nodeAddress, string pointAddress)
        {
            var device = default(DbDevice);
            if (!GetDevice(ref device, networkNum, nodeAddress, pointAddress))
                return false;

            Database.ExecuteNonQuery("INSERT INTO [DeviceIcon] ([IconKey], [DeviceKey]) VALUES (@p0, @p1)", iconKey, device.DeviceKey);
            deviceIcon = new DbDeviceIcon
            {
                IconKey = iconKey,
                DeviceKey = device.DeviceKey,
                NetworkNum = networkNum,
                NodeAddress = nodeAddress,
                PointAddress = pointAddress
            };
            return true;
        }

        public bool NewIconProperty(ref DbIconProperty property, string name, string value, int iconKey)
        {
            property.IconPropertyKey = Database.Insert("INSERT INTO [IconProperty] ([IconKey], [PropertyName], [PropertyValue]) VALUES (@p0, @p1, @p2)", iconKey, name, value);
            property.IconKey = iconKey;
            property.PropertyName = name;
            property.PropertyValue = value;
            return true;
        }

        public bool NewIconScreen(ref DbIconScreen iconScreen, int iconKey, int screenKey, double height, double width, double top, double left)
        {
            Database.ExecuteNonQuery(
                "INSERT INTO [IconScreen] ([IconKey], [ScreenKey], [IconLeft], [IconTop], [IconWidth], [IconHeight]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                iconKey, screenKey, left, top, width, height);
            iconScreen = new DbIconScreen { IconKey = iconKey, ScreenKey = screenKey, Left = left, Top = top, Width = width, Height = height };
            return true;
        }

        /// <summary>The row is the one of the icon on the screen.</summary>
        public bool WriteIconScreen(ref DbIconScreen iconScreen)
        {
            return Database.ExecuteNonQuery(
                "UPDATE [IconScreen] SET [IconLeft] = @p2, [IconTop] = @p3, [IconWidth] = @p4, [IconHeight] = @p5 WHERE [IconKey] = @p0 AND [ScreenKey] = @p1",
                iconScreen.IconKey, iconScreen.ScreenKey, iconScreen.Left, iconScreen.Top, iconScreen.Width, iconScreen.Height) > 0;
        }

        public bool GetIconScreenProperty(ref DbIconScreenProperty property, int iconKey, int screenPropertyKey)
        {
            return Read(ref property, rs => new DbIconScreenProperty { IconKey = (int)rs["IconKey"], ScreenPropertyKey = (int)rs["ScreenPropertyKey"] },
                "SELECT * FROM [IconScreenProperty] WHERE [IconKey] = @p0 AND [ScreenPropertyKey] = @p1", iconKey, screenPropertyKey);
        }

        public bool NewIconScreenProperty(ref DbIconScreenProperty property, int iconKey, int screenPropertyKey)
        {
            Database.ExecuteNonQuery("INSERT INTO [IconScreenProperty] ([IconKey], [ScreenPropertyKey]) VALUES (@p0, @p1)", iconKey, screenPropertyKey);
            property = new DbIconScreenProperty { IconKey = iconKey, ScreenPropertyKey = screenPropertyKey };
            return true;
        }

        public bool GetDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon, int deviceTypeKey)
        {
            return Read(ref defaultDeviceIcon, rs => new DbDefaultDeviceIcon { DeviceTypeKey = (int)rs["DeviceTypeKey"], IconPath = (string)rs["IconPath"] },
                "SELECT * FROM [DefaultDeviceIcon] WHERE [DeviceTypeKey] = @p0", deviceTypeKey);
        }

        public bool NewDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon, int deviceTypeKey, string iconPath)
        {
            Database.ExecuteNonQuery("INSERT INTO [DefaultDeviceIcon] ([DeviceTypeKey], [IconPath]) VALUES (@p0, @p1)", deviceTypeKey, iconPath);
            defaultDeviceIcon = new DbDefaultDeviceIcon { DeviceTypeKey = deviceTypeKey, IconPath = iconPath };
            return true;
        }

        #endregion

        #region Chemicals

        public DbList<DbChemical> GetChemicalList()
        {
            using (var rs = Database.Query("SELECT * FROM [Chemical] ORDER BY [Name]"))
            {
                return new DbList<DbChemical>(rs.Select(ReadChemical).ToList());
            }
        }

        public bool GetChemical(ref DbChemical chemical, int chemicalKey)
        {
            return Read(ref chemical, ReadChemical, "SELECT * FROM [Chemical] WHERE [ChemicalKey] = @p0", chemicalKey);
        }

        public bool NewChemical(ref DbChemical chemical, string name, int healthHazard, int flammability, int reactivity, string file, string customSpecialHazard, bool avoidWater, bool isOxidizer, bool isSimpleAsphyxiant, bool isCorrosive, bool isPoisonous, bool isCryogenic, bool isRadioactive, bool isAcid, bool isAlkaline, bool isCombustionToxic)
        {
            chemical = new DbChemical
            {
                Name = name,
                HealthHazard = healthHazard,
                Flammability = flammability,
                Reactivity = reactivity,
                File = file,
                CustomSpecialHazard = customSpecialHazard,
                AvoidWater = avoidWater,
                IsOxidizer = isOxidizer,
                IsSimpleAsphyxiant = isSimpleAsphyxiant,
                IsCorrosive = isCorrosive,
                IsPoisonous = isPoisonous,
                IsCryogenic = isCryogenic,
                IsRadioactive = isRadioactive,
                IsAcid = isAcid,
                IsAlkaline = isAlkaline,
                IsCombustionToxic = isCombustionToxic
            };
            chemical.ChemicalKey = Database.Insert("INSERT INTO [Chemical] ([Name]) VALUES (@p0)", name);
            return WriteChemical(ref chemical);
        }

        public bool WriteChemical(ref DbChemical chemical)
        {
            return Database.ExecuteNonQuery(
                "UPDATE [Chemical] SET [Name] = @p1, [HealthHazard] = @p2, [Flammability] = @p3, [Reactivity] = @p4, [File] = @p5, [CustomSpecialHazard] = @p6, [AvoidWater] = @p7, [IsOxidizer] = @p8, " +
                "[IsSimpleAsphyxiant] = @p9, [IsCorrosive] = @p10, [IsPoisonous] = @p11, [IsCryogenic] = @p12, [IsRadioactive] = @p13, [IsAcid] = @p14, [IsAlkaline] = @p15, [IsCombustionToxic] = @p16 WHERE [ChemicalKey] = @p0",
                chemical.ChemicalKey, chemical.Name, chemical.HealthHazard, chemical.Flammability, chemical.Reactivity, chemical.File, chemical.CustomSpecialHazard, chemical.AvoidWater, chemical.IsOxidizer,
                chemical.IsSimpleAsphyxiant, chemical.IsCorrosive, chemical.IsPoisonous, chemical.IsCryogenic, chemical.IsRadioactive, chemical.IsAcid, chemical.IsAlkaline, chemical.IsCombustionToxic) > 0;
        }

        private static DbChemical ReadChemical(IRecordset rs) => new DbChemical
        {
            ChemicalKey = (int)rs["ChemicalKey"],
            Name = (string)rs["Name"],
            HealthHazard = (int)rs["HealthHazard"],
            Flammability = (int)rs["Flammability"],
            Reactivity = (int)rs["Reactivity"],
            File = (string)rs["File"],
            CustomSpecialHazard = (string)rs["CustomSpecialHazard"],
            AvoidWater = (bool)rs["AvoidWater"],
            IsOxidizer = (bool)rs["IsOxidizer"],
            IsSimpleAsphyxiant = (bool)rs["IsSimpleAsphyxiant"],
            IsCorrosive = (bool)rs["IsCorrosive"],
            IsPoisonous = (bool)rs["IsPoisonous"],
            IsCryogenic = (bool)rs["IsCryogenic"],
            IsRadioactive = (bool)rs["IsRadioactive"],
            IsAcid = (bool)rs["IsAcid"],
            IsAlkaline = (bool)rs["IsAlkaline"],
            IsCombustionToxic = (bool)rs["IsCombustionToxic"]
        };

        #endregion

        public void Dispose() => Database.Dispose();

        /// <summary>Fills <paramref name="record"/> from the first row of the query, if there is one.</summary>
        private bool Read<T>(ref T record, Func<IRecordset, T> read, string sql, params object[] parameters)
        {
            using (var rs = Database.Query(sql, parameters))
            {
                if (rs.IsEof)
                    return false;
                record = read(rs);
                return true;
            }
        }
    }
}

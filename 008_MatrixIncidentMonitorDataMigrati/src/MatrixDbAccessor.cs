/*
 * Wraps a MatrixDb and gives the migration add-style helpers, each of which builds an empty Db
 * record and passes it by ref for MatrixDb to fill. The gateway, node, device,
 * icon-screen-property and default-icon helpers first try a Get and create a record only when none
 * is found. AddScreenProperty and AddIconProperty skip empty values. Chemicals are matched by
 * exact name through a map loaded on first use, so an existing chemical is updated rather than
 * duplicated. CleanUp disposes the wrapped database, which every other helper depends on.
 */
using System;
using System.Collections.Generic;
using Matrix.Common;

namespace Matrix.IncidentMonitorDataMigration {
    internal sealed class MatrixDbAccessor {
        public MatrixDbAccessor(MatrixDb matrixDb) {
            MatrixDb = matrixDb;
        }
        private MatrixDb MatrixDb { get; }

        /// <summary>
        /// Null until the first AddChemical call. It uses ordinal comparison, so names that differ
        /// only in case are separate chemicals, and it grows as chemicals are created.
        /// </summary>
        private Dictionary<string, int> ChemicalNameMap { get; set; }

        /// <summary>
        /// Does nothing when the accessor was built without a database.
        /// </summary>
        public void CleanUp() { MatrixDb?.Dispose(); }

        /// <summary>
        /// The name goes through TrimLength with 15 before storage; NetworkSetMigrator passes type
        /// 17.
        /// </summary>
        public DbNetwork AddNetwork(string name, int networkType) {
            var dbNetwork = new DbNetwork();
            MatrixDb.NewNetwork(ref dbNetwork, name.TrimLength(15), networkType);
            return dbNetwork;
        }

        /// <summary>
        /// Looks up by network and IP address and creates the gateway only when the lookup returns
        /// false, so repeat calls add nothing.
        /// </summary>
        public void AddGateway(int network, string ipAddress) {
            var gateway = new DbGateway();
            if (!MatrixDb.GetGateway(ref gateway, network, ipAddress))
                MatrixDb.NewGateway(ref gateway, network, ipAddress);
        }

        public void WriteScreen(ref DbScreen screen) { MatrixDb.WriteScreen(ref screen); }

        /// <summary>
        /// A null background becomes an empty string, and the last NewScreen argument is always
        /// empty; FloorSetMigrator passes 0 as buildingID.
        /// </summary>
        public DbScreen AddScreen(int parent, int buildingID, string name,
            string backgroundImage) {
            var screen = new DbScreen();
            MatrixDb.NewScreen(ref screen, parent, buildingID, name, backgroundImage ?? string.Empty, string.Empty);
            return screen;
        }

        public DbScreen GetHomeScreen() {
            var screen = new DbScreen();
            MatrixDb.GetScreen(ref screen, DbScreen.HomeScreenId);
            return screen;
        }

        /// <summary>
        /// Returns null and writes nothing when value is null, empty or whitespace; otherwise it
        /// returns the created property.
        /// </summary>
        public DbScreenProperty? AddScreenProperty(int screen, string property, string value) {
            var dbScreenProperty = new DbScreenProperty();
            var success = !string.IsNullOrWhiteSpace(value);
            if (success)
                MatrixDb.NewScreenProperty(ref dbScreenProperty, property, value, screen);
            return success ? dbScreenProperty : (DbScreenProperty?)null;
        }

        /// <summary>
        /// Creates the node only if it isn't found, passing the address for both of the two string
        /// arguments.
        /// </summary>
        public void AddNode(int network, string address) {
            var node = new DbNode();
            if (!MatrixDb.GetNode(ref node, network, address))
                MatrixDb.NewNode(ref node, network, address, address, 0);
        }

        /// <summary>
        /// Returns early when a device with this network, node and address already exists;
        /// otherwise it creates one with -2 and the description passed twice.
        /// </summary>
        public void AddDevice(int network, string node, string address,
            string description, int deviceType, int floorID,
            int floorAreaID, int openControlDeviceID,
            int closeControlDeviceID, int openMonitorDeviceID,
            int closeMonitorDeviceID, int scsWeeklyTestTimeOut,
            string direction) {
            var device = new DbDevice();
            if (MatrixDb.GetDevice(ref device, network, node, address)) return;
            MatrixDb.NewDevice(ref device, network, node, address, description,
                deviceType, -2, description);
        }

        public void WriteIcon(ref DbIcon dbIcon) { MatrixDb.WriteIcon(ref dbIcon); }

        /// <summary>
        /// Shorthand for an icon with no chemical, screen or screen-property key, all passed as 0.
        /// </summary>
        public DbIcon AddIcon(string filePath, string caption) {
            return AddIcon(filePath, caption, 0, 0, 0);
        }

        public DbIcon AddIcon(string filePath, string caption, int chemicalKey, int screenKey,
            int screenPropertyScreenKey = 0) {
            var dbIcon = new DbIcon();
            MatrixDb.NewIcon(ref dbIcon, filePath, caption, chemicalKey, screenKey, 0, 0, 0,
                screenPropertyScreenKey);
            return dbIcon;
        }

        /// <summary>
        /// Creates the link unconditionally, with no existence check.
        /// </summary>
        public void AddDeviceIcon(int icon, int networkId, string node, string address) {
            var deviceIcon = new DbDeviceIcon();
            MatrixDb.NewDeviceIcon(ref deviceIcon, icon, networkId, node, address);
        }

        /// <summary>
        /// Skips only null or empty values, so unlike AddScreenProperty it stores whitespace-only
        /// text.
        /// </summary>
        public void AddIconProperty(int icon, string property, string value) {
            var iconProperty = new DbIconProperty();
            if (!string.IsNullOrEmpty(value))
                MatrixDb.NewIconProperty(ref iconProperty, property, value,
                    icon);
        }

        /// <summary>
        /// Places an icon on a screen with the given size and position, with no check for an
        /// existing placement.
        /// </summary>
        public DbIconScreen AddIconScreen(int icon, int screen, double height, double width,
            double top, double left) {
            var dbIconScreen = new DbIconScreen();
            MatrixDb.NewIconScreen(ref dbIconScreen, icon, screen, height, width, top, left);
            return dbIconScreen;
        }

        public void WriteIconScreen(ref DbIconScreen dbIconScreen) { MatrixDb.WriteIconScreen(ref dbIconScreen); }

        /// <summary>
        /// Adds the icon and screen-property pairing only when GetIconScreenProperty finds none.
        /// </summary>
        public void AddIconScreenProperty(int iconKey, int screenPropertyKey) {
            var dbIconScreenProperty = new DbIconScreenProperty();
            if (!MatrixDb.GetIconScreenProperty(ref dbIconScreenProperty, iconKey, screenPropertyKey))
                MatrixDb.NewIconScreenProperty(ref dbIconScreenProperty, iconKey, screenPropertyKey);
        }

        public DbChemical AddChemical(string name, int healthHazard,
            int flammability, int reactivity, string file,
            string customSpecialHazard,
            bool avoidWater,
            bool isOxidizer,
            bool isSimpleAsphyxiant,
            bool isCorrosive,
            bool isPoisonous,
            bool isCryogenic,
            bool isRadioactive,
            bool isAcid,
            bool isAlkaline,
            bool isCombustionToxic) {
            // Loads every existing chemical name and key once; the list is disposed after reading.
            // Dictionary.Add throws if the list holds the same name twice.
            if (ChemicalNameMap == null) {
                ChemicalNameMap = new Dictionary<string, int>(StringComparer.Ordinal);
                using (var dbChemicalIndexList = MatrixDb.GetChemicalList()) {
                    foreach (var chemical in dbChemicalIndexList)
                        ChemicalNameMap.Add(chemical.Name, chemical.ChemicalKey);
                }
            }

            // -1 marks a name that isn't in the map.
            var chemicalKey = ChemicalNameMap.GetValueOrDefault(name, -1);
            var dbChemical = new DbChemical();
            if (chemicalKey != -1) {
                // For an existing chemical, only the hazard fields and file are overwritten before
                // writing back; the name and key stay.
                MatrixDb.GetChemical(ref dbChemical, chemicalKey);
                dbChemical.AvoidWater = avoidWater;
                dbChemical.CustomSpecialHazard = customSpecialHazard;
                dbChemical.File = file;
                dbChemical.Flammability = flammability;
                dbChemical.HealthHazard = healthHazard;
                dbChemical.IsAcid = isAcid;
                dbChemical.IsAlkaline = isAlkaline;
                dbChemical.IsCombustionToxic = isCombustionToxic;
                dbChemical.IsCorrosive = isCorrosive;
                dbChemical.Reactivity = reactivity;
                dbChemical.IsRadioactive = isRadioactive;
                dbChemical.IsPoisonous = isPoisonous;
                dbChemical.IsCryogenic = isCryogenic;
                dbChemical.IsSimpleAsphyxiant = isSimpleAsphyxiant;
                dbChemical.IsOxidizer = isOxidizer;
                MatrixDb.WriteChemical(ref dbChemical);
            }
            else {
                MatrixDb.NewChemical(ref dbChemical, name, healthHazard, flammability, reactivity,
                    file,
                    customSpecialHazard,
                    avoidWater,
                    isOxidizer,
                    isSimpleAsphyxiant,
                    isCorrosive,
                    isPoisonous,
                    isCryogenic,
                    isRadioactive,
                    isAcid,
                    isAlkaline,
                    isCombustionToxic);
                // Recording the new key makes a second call with the same name update this
                // chemical instead of creating another.
                ChemicalNameMap[name] = dbChemical.ChemicalKey;
            }

            return dbChemical;
        }

        public DbChemical AddChemical(string name, int healthHazard,
            int flammability, int reactivity, string file,
            string customSpecialHazard,
            bool isCombustionToxic) {
            // Passes false for the nine flags between customSpecialHazard and isCombustionToxic.
            return AddChemical(name, healthHazard,
                flammability, reactivity, file,
                customSpecialHazard,
                false,
                false,
                false,
                false,
                false,
                false,
                false,
                false,
                false,
                isCombustionToxic);
        }

        /// <summary>
        /// When a default icon already exists for the device type, its icon name is left unchanged.
        /// </summary>
        public void AddDefaultIcon(int deviceType, string iconName) {
            var dbDefaultDeviceIcon = new DbDefaultDeviceIcon();
            if (!MatrixDb.GetDefaultDeviceIcon(ref dbDefaultDeviceIcon, deviceType))
                MatrixDb.NewDefaultDeviceIcon(ref dbDefaultDeviceIcon, deviceType, iconName);
        }
    }
}

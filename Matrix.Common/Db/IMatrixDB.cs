using System;
using System.Collections;
using System.Collections.Generic;

namespace Matrix.Common
{
    /// <summary>
    /// The system database (Matrix.mdb). GetX fills the record and tells whether it was found,
    /// NewX adds a row and fills the record with it, WriteX stores the record's fields.
    /// </summary>
    public interface IMatrixDB : IDisposable
    {
        bool NewNetwork(ref DbNetwork network, string description, int networkType);

        bool GetGateway(ref DbGateway gateway, int networkNum, string ipAddress);

        bool NewGateway(ref DbGateway gateway, int networkNum, string ipAddress);

        bool GetScreen(ref DbScreen screen, int screenKey);

        bool NewScreen(ref DbScreen screen, int parentKey, int buildingID, string description, string backgroundImage, string autoId);

        bool WriteScreen(ref DbScreen screen);

        bool NewScreenProperty(ref DbScreenProperty property, string name, string value, int screenKey);

        bool GetNode(ref DbNode node, int networkNum, string address);

        bool NewNode(ref DbNode node, int networkNum, string address, string description, int nodeType);

        bool GetDevice(ref DbDevice device, int networkNum, string nodeAddress, string address);

        bool NewDevice(ref DbDevice device, int networkNum, string nodeAddress, string address, string description, int deviceType, int autoNavigate, string pointAlias);

        bool NewIcon(ref DbIcon icon, string iconPath, string caption, int chemicalKey, int screenKey, int macroKey, int audioGroupKey, int smokeControlOperationId, int screenPropertyScreenKey);

        bool WriteIcon(ref DbIcon icon);

        bool NewDeviceIcon(ref DbDeviceIcon deviceIcon, int iconKey, int networkNum, string nodeAddress, string pointAddress);

        bool NewIconProperty(ref DbIconProperty property, string name, string value, int iconKey);

        bool NewIconScreen(ref DbIconScreen iconScreen, int iconKey, int screenKey, double height, double width, double top, double left);

        bool WriteIconScreen(ref DbIconScreen iconScreen);

        bool GetIconScreenProperty(ref DbIconScreenProperty property, int iconKey, int screenPropertyKey);

        bool NewIconScreenProperty(ref DbIconScreenProperty property, int iconKey, int screenPropertyKey);

        DbList<DbChemical> GetChemicalList();

        bool GetChemical(ref DbChemical chemical, int chemicalKey);

        bool NewChemical(ref DbChemical chemical, string name, int healthHazard, int flammability, int reactivity, string file, string customSpecialHazard, bool avoidWater, bool isOxidizer, bool isSimpleAsphyxiant, bool isCorrosive, bool isPoisonous, bool isCryogenic, bool isRadioactive, bool isAcid, bool isAlkaline, bool isCombustionToxic);

        bool WriteChemical(ref DbChemical chemical);

        bool GetDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon, int deviceTypeKey);

        bool NewDefaultDeviceIcon(ref DbDefaultDeviceIcon defaultDeviceIcon, int deviceTypeKey, string iconPath);
    }

    /// <summary>Records read by a GetXList call; the callers dispose it when done.</summary>
    public sealed class DbList<T> : IEnumerable<T>, IDisposable
    {
        private readonly List<T> items;

        internal DbList(IEnumerable<T> items)
        {
            this.items = new List<T>(items);
        }

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }
}

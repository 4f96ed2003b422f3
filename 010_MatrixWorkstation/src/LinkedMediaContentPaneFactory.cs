/*
 * Builds a linked-media pane from an underscore-separated key. The key points either to an icon's
 * file link or to a device's file link for one status class. The link's file path and a translated
 * header go into the pane's view model. When no matching link exists, it returns null.
 */
namespace Matrix.Workstation
{
    using Common;
    using Common.Interop.LdcSharedKernel;
    using Infragistics.Windows.DockManager;
    using System.Linq;
    using ViewModels;
    using Views;

    internal sealed class LinkedMediaContentPaneFactory : IContentPaneFactory
    {
        public LinkedMediaContentPaneFactory(IMatrixDataCache matrixDataCache, IMatrixFileSystem fileSystem, WorkstationData workstationData, NfnAudioSystem nfnAudioSystem, LinkedMediaViewPermission viewPermission)
        {
            MatrixDataCache = matrixDataCache;
            FileSystem = fileSystem;
            WorkstationData = workstationData;
            NfnAudioSystem = nfnAudioSystem;
            ViewPermission = viewPermission;
        }

        private IMatrixDataCache MatrixDataCache { get; }

        private IMatrixFileSystem FileSystem { get; }

        private WorkstationData WorkstationData { get; }

        private NfnAudioSystem NfnAudioSystem { get; }
        
        private LinkedMediaViewPermission ViewPermission { get; }

        public ContentPane Create(string key)
        {
            // The first key part is ignored. The second part selects the icon or device form, and
            // the third is the numeric link type. For example, "p_Icon_2_17" looks up icon 17 for
            // link type 2.
            var keyParts = key.Split('_');
            var linkType = (DbIconLinkTypeEnum)int.Parse(keyParts[2]);
            FileLink fileLink;

            if (keyParts[1] == "Icon")
            {
                var iconId = int.Parse(keyParts[3]);
                var icon = MatrixDataCache.Screens.SelectMany(s => s.Icons).FirstOrDefault(i => i.Id == iconId);
                // If no screen has an icon with this id, or the icon has no link of this type, the
                // result is null.
                fileLink = icon?.FileLinks.FirstOrDefault(f => f.LinkType == linkType);
            }
            else
            {
                // In the device form, the fourth part is the device key and the fifth is the
                // status class id. A device key that contains an underscore would be split apart
                // here.
                var deviceKey = keyParts[3];
                var statusClassId = int.Parse(keyParts[4]);
                var device = MatrixDataCache.GetDevice(deviceKey);
                fileLink = device.FileLinks.FirstOrDefault(f => f.StatusClassId == statusClassId && f.LinkType == linkType);
            }

            if (fileLink != null)
            {
                return new LinkedMediaPane(new LinkedMediaPaneViewModel(linkType, LinkedMediaCommand.GetFilePath(FileSystem, fileLink), GetHeader(fileLink), NfnAudioSystem, ViewPermission));
            }

            return null;
        }

        private string GetHeader(FileLink fileLink)
        {
            // Device links are labelled with the workstation's device label format, and icon links
            // with the icon caption.
            string deviceName = fileLink is DeviceFileLink deviceFileLink ? deviceFileLink.Device.ToString(WorkstationData.DeviceLabelFormat) : fileLink.Icon.Caption;

            switch (fileLink.LinkType)
            {
                case DbIconLinkTypeEnum.Picture: return "Picture-%1".Translate(deviceName);
                case DbIconLinkTypeEnum.Video: return "Video-%1".Translate(deviceName);
                // Any link type other than Picture or Video gets the Text header.
                default: return "Text-%1".Translate(deviceName);
            }
        }
    }
}

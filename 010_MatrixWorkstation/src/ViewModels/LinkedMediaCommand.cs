/*
 * Menu command for one linked media file attached to an icon or a device. Its name is worked out
 * once in the constructor from the link type and whether the file exists. CanExecute checks the
 * file again each time it is called. Execute opens images, documents and videos in a pane with a
 * per-link key and plays audible messages through the audio player. While paging is active, audio
 * and video playback is refused.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class LinkedMediaCommand : NamedCommand
    {
        public LinkedMediaCommand(bool hasPermission, IMatrixFileSystem fileSystem, ModularView modularView, FileLink fileLink, DeviceFileLink deviceFileLink, LinkedMediaAudioPlayer audioPlayer, NfnAudioSystem nfnAudioSystem)
            : base(null)
        {
            AudioPlayer = audioPlayer;
            NfnAudioSystem = nfnAudioSystem;
            FileSystem = fileSystem;
            ModularView = modularView;
            // Either link may be null, but not both, since every later step reads FileLink. A
            // device link takes the place of a missing plain link.
            FileLink = fileLink ?? deviceFileLink;
            DeviceFileLink = deviceFileLink;
            HasPermission = hasPermission;
            // This must run last because GetName reads FileSystem and FileLink, which are assigned
            // above.
            Name = GetName();
        }

        private FileLink FileLink { get; }
        private DeviceFileLink DeviceFileLink { get; }
        private LinkedMediaAudioPlayer AudioPlayer { get; }
        private IMatrixFileSystem FileSystem { get; }
        private ModularView ModularView { get; }
        private NfnAudioSystem NfnAudioSystem { get; }
        private bool HasPermission { get; }

        public override void Execute(object parameter)
        {
            // This check is repeated at execution because paging may have started after the menu
            // was built.
            if (NfnAudioSystem.IsAttemptingPage)
            {
                if (FileLink.LinkType.In(DbIconLinkTypeEnum.AudibleMessage, DbIconLinkTypeEnum.Video))
                {
                    // Don't allow playback of audio or video while paging is active.
                    return;
                }                
            }

            if (FileLink.LinkType.In(DbIconLinkTypeEnum.Image, DbIconLinkTypeEnum.Documentation, DbIconLinkTypeEnum.Video))
            {
                var key = GetKey();
                ModularView.AddOrShow(key);
            }
            else if (FileLink.LinkType == DbIconLinkTypeEnum.AudibleMessage)
            {
                AudioPlayer.Play(GetFilePath(FileSystem, FileLink));
            }
        }

        /// <summary>
        /// Icon links are keyed by link type and icon id. Device links are keyed by link type,
        /// device key and status class, so the same file linked under two status classes gets two
        /// separate keys.
        /// </summary>
        private string GetKey()
        {
            if (DeviceFileLink == null)
            {
                return $"LinkedMedia_{"Icon"}_{(int)FileLink.LinkType}_{FileLink.Icon.Id}_{null}";
            }

            return $"LinkedMedia_{"Device"}_{(int)FileLink.LinkType}_{DeviceFileLink.Device.Key}_{DeviceFileLink.StatusClassId}";
        }

        /// <summary>
        /// Any link type other than image, audio or video resolves through the documents folder.
        /// </summary>
        public static string GetFilePath(IMatrixFileSystem fileSystem, FileLink fileLink)
        {
            switch (fileLink.LinkType)
            {
                case DbIconLinkTypeEnum.Image:
                    return fileSystem.LiveSystem.Images.GetFile(fileLink.FileName);
                case DbIconLinkTypeEnum.AudibleMessage:
                    return fileSystem.LiveSystem.Audio.GetFile(fileLink.FileName);
                case DbIconLinkTypeEnum.Video:
                    return fileSystem.LiveSystem.Videos.GetFile(fileLink.FileName);
                default:
                    return fileSystem.LiveSystem.Documents.GetFile(fileLink.FileName);
            }
        }

        private string GetName()
        {
            var isFilePresent = FileSystem.FileExists(GetFilePath(FileSystem, FileLink));
            switch (FileLink.LinkType)
            {
                case DbIconLinkTypeEnum.Image:
                    return isFilePresent ? "View Picture".Translate() : "View Picture (File Not Found)".Translate();
                case DbIconLinkTypeEnum.AudibleMessage:
                    return isFilePresent ? "Play Audible Message".Translate() : "Play Audible Message (File Not Found)".Translate();
                case DbIconLinkTypeEnum.Documentation:
                    return isFilePresent ? "View Documentation".Translate() : "View Documentation (File Not Found)".Translate();
                case DbIconLinkTypeEnum.Video:
                    return isFilePresent ? "View Video".Translate() : "View Video (File Not Found)".Translate();
                default:
                    return null;
            }
        }

        public override bool CanExecute(object parameter)
        {
            // Both permission and file presence are required, so a link whose file is later
            // deleted turns disabled.
            return HasPermission && FileSystem.FileExists(GetFilePath(FileSystem, FileLink));
        }
    }
}

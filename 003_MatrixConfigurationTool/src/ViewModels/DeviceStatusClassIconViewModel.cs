/*
 * Edits, for one status class of a device, the icon file and up to four linked media files
 * (document, image, sound, video), plus which media type plays automatically. Each file is
 * resolved against its own destination folder. With no device, there are no links and no icon
 * name. The auto-activation list offers `None` plus only the media types that currently have a
 * file. The list is rebuilt whenever a linked file changes and keeps the current choice when it is
 * still offered. A default icon supplied through `SetDefaultIcon` replaces the icon only while the
 * user has not picked a different one. It also refills the icon whenever the icon is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Prism.Mvvm;
using System.Windows.Media;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class DeviceStatusClassIconViewModel : BindableBase
    {

        private SingleSelectionViewModel<LinkedMediaTypeViewModel> _autoActivation;
        /// <summary>
        /// The last path given to `SetDefaultIcon`. It stays null until that method is called.
        /// </summary>
        private string _defaultIcon;


        public DeviceStatusClassIconViewModel(DbDevice? device, DbStatusClass statusClass, DeviceDatabase database, IFileDialog2 dialogService, SystemFileLocator fileLocator)
        {
            this.StatusClassId = statusClass.StatusClassNum;
            this.Name = statusClass.Description.Translate(statusClass.ResId);
            this.Color = statusClass.Color.ToColor();
            // Without a device, the links are empty and the icon name below is null, so every file
            // starts unset unless `GetFilePath` maps null to something.
            var links = device.HasValue ? database.GetDeviceLinks(device.Value, statusClass.StatusClassNum).ToList() : Enumerable.Empty<DbDeviceLink>();
            var iconName = device.HasValue ? database.GetIconFileName(device.Value, statusClass.StatusClassNum) : null;
            var directory = fileLocator.GetDestination(dir => dir.DeviceIcons);
            this.Icon = new FileViewModel(directory.GetFilePath(iconName), directory, dialogService, valueChanged: this.OnIconChanged);
            {
                var directory2 = fileLocator.GetDestination(dir => dir.Documents);
                var link = links.FirstOrNull(l => l.Type == DbIconLinkTypeEnum.Text);
                this.Document = new FileViewModel(directory2.GetFilePath(link?.FileName), directory2, dialogService, valueChanged: this.OnLinkedFileChanged);
            }
            {
                var directory2 = fileLocator.GetDestination(dir => dir.Images);
                var link = links.FirstOrNull(l => l.Type == DbIconLinkTypeEnum.Image);
                this.Image = new FileViewModel(directory2.GetFilePath(link?.FileName), directory2, dialogService, valueChanged: this.OnLinkedFileChanged);
            }
            {
                var directory2 = fileLocator.GetDestination(dir => dir.Audio);
                var link = links.FirstOrNull(l => l.Type == DbIconLinkTypeEnum.Audio);
                this.Sound = new FileViewModel(directory2.GetFilePath(link?.FileName), directory2, dialogService, valueChanged: this.OnLinkedFileChanged);
            }
            {
                var directory2 = fileLocator.GetDestination(dir => dir.Videos);
                var link = links.FirstOrNull(l => l.Type == DbIconLinkTypeEnum.Video);
                this.Video = new FileViewModel(directory2.GetFilePath(link?.FileName), directory2, dialogService, valueChanged: this.OnLinkedFileChanged);
            }
            // The link flagged `PlayOnAlarm` decides the initial auto-activation type. If no link
            // is flagged, the type is `None`.
            var active = links.FirstOrNull(l => l.PlayOnAlarm);
            // Must run after the four file view models exist, because `CreateAutoActivation` reads
            // their values.
            this.AutoActivation = this.CreateAutoActivation((DbIconLinkTypeEnum?)active?.Type ?? DbIconLinkTypeEnum.None);
        }


        public string Name { get; }

        public System.Windows.Media.Color Color { get; }

        public int StatusClassId { get; }

        public FileViewModel Icon { get; internal set; }
        
        public FileViewModel Document { get; }

        public FileViewModel Image { get; }

        public FileViewModel Sound { get; }

        public FileViewModel Video { get; }

        public SingleSelectionViewModel<LinkedMediaTypeViewModel> AutoActivation
        {
            get { return _autoActivation; }
            set { this.SetProperty(ref _autoActivation, value); }
        }


        /// <summary>
        /// The new default replaces the icon only if it is blank, or if the current icon still
        /// equals the previous default, ignoring case. Example: previous default `a.png`, icon
        /// `A.PNG`, new default `b.png` gives icon `b.png`. An icon of `custom.png` stays as it is.
        /// On the first call both the previous default and an unset icon are null, compare equal,
        /// and the icon takes the default.
        /// </summary>
        public void SetDefaultIcon(string iconFilePath)
        {
            var previousDefault = _defaultIcon;
            _defaultIcon = iconFilePath;
            if (string.IsNullOrWhiteSpace(iconFilePath) || string.Compare(previousDefault, this.Icon.Value, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.Icon.Value = iconFilePath;
            }
        }


        /// <summary>
        /// Builds the options in a fixed order: `None`, Text, Image, Audio, Video, skipping each
        /// media type whose file is empty. It selects the option equal to `value`. If that type's
        /// file was removed, no option matches and the selection is null.
        /// </summary>
        private SingleSelectionViewModel<LinkedMediaTypeViewModel> CreateAutoActivation(DbIconLinkTypeEnum value)
        {
            var values = new List<LinkedMediaTypeViewModel>();

            values.Add(new LinkedMediaTypeViewModel(DbIconLinkTypeEnum.None, "None".Translate(2454)));
            if (!string.IsNullOrEmpty(this.Document.Value))
            {
                values.Add(new LinkedMediaTypeViewModel(DbIconLinkTypeEnum.Text, "Text".Translate(2677)));
            }
            if (!string.IsNullOrEmpty(this.Image.Value))
            {
                values.Add(new LinkedMediaTypeViewModel(DbIconLinkTypeEnum.Image, "Image".Translate(5593)));
            }
            if (!string.IsNullOrEmpty(this.Sound.Value))
            {
                values.Add(new LinkedMediaTypeViewModel(DbIconLinkTypeEnum.Audio, "Audio".Translate(6280)));
            }
            if (!string.IsNullOrEmpty(this.Video.Value))
            {
                values.Add(new LinkedMediaTypeViewModel(DbIconLinkTypeEnum.Video, "Video".Translate(6235)));
            }

            return new SingleSelectionViewModel<LinkedMediaTypeViewModel>(values.FirstOrDefault(a => a.Value == value), values);
        }



        private void OnLinkedFileChanged()
        {
            // A null or missing selection falls back to `None`, which is always in the list.
            this.AutoActivation = this.CreateAutoActivation(this.AutoActivation?.Value?.Value ?? DbIconLinkTypeEnum.None);
        }


        private void OnIconChanged()
        {
            // Clearing the icon, or any value with no file name, puts the current default icon
            // back.
            if (string.IsNullOrEmpty(this.Icon.FileName))
            {
                this.Icon.Value = _defaultIcon;
            }
        }


    }


}

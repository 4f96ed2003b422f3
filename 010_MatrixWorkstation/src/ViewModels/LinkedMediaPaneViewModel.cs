/*
 * Holds the header, file path and link type of a linked media item, and raises Exit when an audio
 * page starts. Load subscribes to page starts only for the NfnAudioSystem link type. Close drops
 * all Exit handlers first, so a later page start notifies no one.
 */
using System;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class LinkedMediaPaneViewModel : BindableBase
    {
        public LinkedMediaPaneViewModel(DbIconLinkTypeEnum linkType, string filePath, string header, NfnAudioSystem nfnAudioSystem, ViewPermission viewPermission)
        {
            LinkType = linkType;
            FilePath = filePath;
            Header = header;
            NfnAudioSystem = nfnAudioSystem;
            ViewPermission = viewPermission;
            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
        }

        private NfnAudioSystem NfnAudioSystem { get; }
        public ViewPermission ViewPermission { get; }

        public string Header { get; }
        public DbIconLinkTypeEnum LinkType { get; }

        public string FilePath { get; }

        public ICommand LoadCommand { get; }

        public ICommand CloseCommand { get; }

        public event EventHandler Exit;

        private void Load()
        {
            if (LinkType == DbIconLinkTypeEnum.NfnAudioSystem)
            {
                NfnAudioSystem.PageStarting += OnPageStarting;
            }
        }

        private void Close()
        {
            Exit = null;
            // Removing a handler that Load never added has no effect, so Close can run for any
            // link type.
            NfnAudioSystem.PageStarting -= OnPageStarting;
        }

        private void OnPageStarting(object sender, EventArgs e)
        {
            Exit?.Invoke(this, EventArgs.Empty);
        }
    }
}

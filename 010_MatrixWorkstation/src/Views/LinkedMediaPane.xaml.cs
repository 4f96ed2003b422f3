/*
 * Shows a linked text or video file in a pane. On the first Loaded, text is read from disk into
 * the document, or video playback starts. IsPlaying drives the player and the button label and
 * keeps the saved position. A visibility handler pauses hidden video and resumes it when shown.
 * Closing stops and releases the player, and the view model's Exit event closes the pane.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Matrix.Common;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    public sealed partial class LinkedMediaPane
    {
        internal LinkedMediaPane(LinkedMediaPaneViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            Loaded += OnLoaded;
            Closed += OnClosed;

            viewModel.Exit += (sender, e) => { this.Close(); };
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the pane is put back into the visual tree. The guard
            // stops a second file read and a second visibility handler.
            if (_isLoaded)
            {
                return;
            }

            _isLoaded = true;

            if (DataContext is LinkedMediaPaneViewModel viewModel)
            {
                if (viewModel.LinkType == DbIconLinkTypeEnum.Text)
                {
                    using (var fileStream = new FileStream(viewModel.FilePath, FileMode.Open, FileAccess.Read))
                    {
                        var textRange = new TextRange(LinkedText.Document.ContentStart, LinkedText.Document.ContentEnd);
                        // The format is chosen by extension, ignoring case. For example,
                        // "notes.RTF" loads as RTF, and "log.txt" loads as plain text.
                        bool isRtf = viewModel.FilePath.EndsWith(".rtf", StringComparison.OrdinalIgnoreCase);
                        textRange.Load(fileStream, isRtf ? DataFormats.Rtf : DataFormats.Text);
                    }
                }
                else if (viewModel.LinkType == DbIconLinkTypeEnum.Video)
                {
                    // Hiding the pane keeps IsPlaying true but saves the position and pauses.
                    // Showing it again seeks back and resumes. A video the user paused stays
                    // paused either way.
                    IsVisibleChanged += (s, args) =>
                    {
                        if (IsVisible && IsPlaying)
                        {
                            VideoPlayer.Position = _currentVideoPosition;
                            VideoPlayer.Play();
                        }
                        else if (!IsVisible && IsPlaying)
                        {
                            _currentVideoPosition = VideoPlayer.Position;
                            VideoPlayer.Pause();
                        }
                    };

                    // Setting this starts playback from position zero and sets the button label to
                    // Pause.
                    IsPlaying = true;
                }
            }
        }

        private TimeSpan _currentVideoPosition = TimeSpan.Zero;

        /// <summary>
        /// Setting true seeks to the saved position, plays, and sets the label to Pause. Setting
        /// false saves the current position, pauses, and sets the label to Play.
        /// </summary>
        private bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;

                if (_isPlaying)
                {
                    VideoPlayer.Position = _currentVideoPosition;
                    VideoPlayer.Play();
                    PlayPauseButton.Content = "Pause".Translate();
                }
                else
                {
                    _currentVideoPosition = VideoPlayer.Position;
                    VideoPlayer.Pause();
                    PlayPauseButton.Content = "Play".Translate();
                }
            }
        }

        private bool _isPlaying;
        private bool _isLoaded;

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // The saved position is zeroed first, so the setter seeks to the start before playing.
            _currentVideoPosition = TimeSpan.Zero;
            IsPlaying = true;
        }

        private void PlayPause_Click(object sender, RoutedEventArgs e)
        {
            IsPlaying = !IsPlaying;
        }

        private void OnClosed(object sender, RoutedEventArgs e)
        {
            // Stopping, closing and clearing the source releases the media file when the pane
            // closes.
            VideoPlayer.Stop();
            VideoPlayer.Close();
            VideoPlayer.Source = null;
        }
    }
}

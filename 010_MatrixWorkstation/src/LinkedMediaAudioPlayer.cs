using System;
using System.Media;

namespace Matrix.Workstation
{
    /// <summary>
    /// Provides support for playing audio for linked media.
    /// </summary>
    internal sealed class LinkedMediaAudioPlayer : IDisposable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="LinkedMediaAudioPlayer"/> class.
        /// </summary>
        /// <param name="nfnAudioSystem">The NFN audio system to subscribe to events from.</param>
        public LinkedMediaAudioPlayer(NfnAudioSystem nfnAudioSystem)
        {
            this.NfnAudioSystem = nfnAudioSystem;
            // Starting a page stops local playback so it does not overlap the page audio. The
            // handler is never detached, so the audio system keeps this instance alive.
            this.NfnAudioSystem.PageStarting += (sender, args) =>
            {
                this.Stop();
            };
        }

        /// <summary>
        /// Gets or sets the sound player to use to play audio.
        /// </summary>
        private SoundPlayer SoundPlayer { get; set; }

        /// <summary>
        /// Gets the NFN audio system to subscribe to events from.
        /// </summary>
        private NfnAudioSystem NfnAudioSystem { get; }

        /// <summary>
        /// Plays the specified audio file.
        /// </summary>
        /// <param name="fileName">The file to play.</param>
        public void Play(string fileName)
        {
            // If the NFN device is attempting to page, then don't play anything
            if (this.NfnAudioSystem.IsAttemptingPage)
            {
                return;
            }

            // The player is created lazily and reused across calls.
            if (this.SoundPlayer == null)
            {
                this.SoundPlayer = new SoundPlayer();
            }

            // Stopping first ensures a new file replaces the current sound rather than overlapping
            // it.
            this.SoundPlayer.Stop();
            this.SoundPlayer.SoundLocation = fileName;
            // Load reads the file synchronously, so a missing or invalid file throws here rather
            // than during playback.
            this.SoundPlayer.Load();
            // Play returns immediately and plays the sound asynchronously.
            this.SoundPlayer.Play();
        }

        /// <summary>
        /// Disposes the services of this class.
        /// </summary>
        public void Dispose()
        {
            // Dispose does not detach the PageStarting handler.
            this.SoundPlayer?.Dispose();
        }

        /// <summary>
        /// Stops any playing audio.
        /// </summary>
        private void Stop()
        {
            this.SoundPlayer?.Stop();
        }
    }
}

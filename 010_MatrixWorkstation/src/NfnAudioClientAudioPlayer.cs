/*
 * Wraps the audio client's system speakers with a coarse player lock and a playing flag. Callers
 * take the lock with LockPlayer or TryLockPlayer before calling Play or Stop, and release it with
 * UnlockPlayer. Play hooks the client's done-playing event for that one file; when the event
 * fires, IsPlaying is cleared and DonePlaying is raised under StopLock.
 */
using System;
using System.Threading;

namespace Matrix.Workstation
{
    internal sealed class NfnAudioClientAudioPlayer
    {
        /// <summary>
        /// Starts signalled, so the first waiter gets the lock. Each successful wait resets it
        /// until UnlockPlayer sets it again.
        /// </summary>
        private AutoResetEvent PlayerLock { get; } = new AutoResetEvent(true);

        public object StopLock { get; } = new object();

        private object PlayLock { get; } = new object();

        public NfnAudioClientAudioPlayer(NfnAudioClientService nfnAudioClient)
        {
            NfnAudioClient = nfnAudioClient;
        }

        public event EventHandler<string> DonePlaying;

        private NfnAudioClientService NfnAudioClient { get; }

        public bool IsPlayerLocked
        {
            get
            {
                // Probes the lock by waiting 1 ms. If the wait acquires it, it is released at
                // once, so a free lock reads as unlocked without being held.
                if (!PlayerLock.WaitOne(1))
                {
                    return true;
                }

                PlayerLock.Set();
                return false;
            }
        }

        public bool IsPlaying { get; private set; }

        public void Dispose()
        {
            Stop();
        }

        public void LockPlayer()
        {
            PlayerLock.WaitOne();
        }

        public bool TryLockPlayer()
        {
            // Waits at most 100 ms and returns false if another holder keeps the lock for that
            // long.
            return PlayerLock.WaitOne(100);
        }

        public void UnlockPlayer()
        {
            PlayerLock.Set();
        }

        public bool Play(string filePath)
        {
            lock (PlayLock)
            {
                NfnAudioClient.AudioDonePlaying += OnAudioFileDonePlaying;

                var result = NfnAudioClient.SystemSpeakers.Play(filePath);

                IsPlaying = result;

                if (!result)
                {
                    // On failure the handler is removed again, so it does not stay attached to the
                    // client.
                    NfnAudioClient.AudioDonePlaying -= OnAudioFileDonePlaying;
                }

                return result;
            }
        }

        public void Stop()
        {
            NfnAudioClient.SystemSpeakers.StopPlaying();
        }

        private void OnAudioFileDonePlaying(object sender, string filePath)
        {
            NfnAudioClient.AudioDonePlaying -= OnAudioFileDonePlaying;
            // Cleared before DonePlaying, so a handler that plays the next file leaves it set.
            IsPlaying = false;

            lock (StopLock)
            {
                DonePlaying?.Invoke(this, filePath);
            }
        }
    }
}

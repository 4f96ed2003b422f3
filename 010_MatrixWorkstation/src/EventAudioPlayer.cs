using System;
using System.Linq;
using System.Reactive.Linq;

using Matrix.Common;

namespace Matrix.Workstation
{
    /// <summary>
    /// Plays the sound of the highest priority unacknowledged event and repeats it every time
    /// playback ends.
    /// </summary>
    internal static class EventAudioPlayer
    {
        public static IDisposable Run(NfnAudioClientAudioPlayer audioPlayer, IEventAggregator eventAggregator, IMatrixFileSystem fileSystem)
        {
            // The file that should currently be playing. Null means silence. It is shared between
            // the poll and the subscription.
            string newAudioFile = null;

            var disposables = new[]
            {
                TaskHelpers.Poll(() =>
                {
                    // Once the current playback finishes, the 1000 ms poll starts the same file
                    // again, so the sound repeats until the file changes.
                    if (newAudioFile == null ||
                        audioPlayer.IsPlaying)
                    {
                        return;
                    }

                    if (!audioPlayer.TryLockPlayer())
                    {
                        return;
                    }

                    // IsPlaying is checked again under the lock because another holder may have
                    // started playback in between. A failed play clears the file so it is not
                    // retried every second.
                    if (!audioPlayer.IsPlaying &&
                        !audioPlayer.Play(newAudioFile))
                    {
                        newAudioFile = null;
                    }

                    audioPlayer.UnlockPlayer();
                }, 1000),

                // Receive the highest priority event.
                eventAggregator.GetEvent<HighestPriorityEventUpdateEvent>().Subscribe(e =>
                {
                    // Get the event's applicable audio file path.
                    var eventAudioFilePath = fileSystem.GetEventAudioFilePath(e.Event);

                    // If the event audio file has changed.
                    if (eventAudioFilePath != newAudioFile)
                    {
                        // Ignore the file if it doesn't exist. There is no audio file (stopping all audio).
                        if (!fileSystem.FileExists(eventAudioFilePath))
                        {
                            eventAudioFilePath = null;
                        }

                        // If the event audio file still differs
                        // from the current file (that's playing or queued).
                        if (eventAudioFilePath != newAudioFile)
                        {
                            // Queue the audio file for playing.
                            newAudioFile = eventAudioFilePath;

                            // Stopping ends the old sound. The next poll then starts the new file.
                            // If the lock cannot be taken, the old sound plays until it ends.
                            if (audioPlayer.TryLockPlayer())
                            {
                                // Stop the currently playing file (if any).
                                audioPlayer.Stop();

                                audioPlayer.UnlockPlayer();
                            }
                        }
                    }
                })
            };

            var disposable = Disposable.Create(() =>
            {
                disposables.Reverse().ForEach(d => d.Dispose());
            });

            return disposable;
        }

        private static string GetEventAudioFilePath(this IMatrixFileSystem fileSystem, IEvent e)
        {
            // Acknowledged events and status classes with no sound file give null, which means no
            // audio.
            return e != null &&
                   !e.IsClientAcknowledged &&
                   !e.StatusClass.SoundFile.IsNullOrWhiteSpace()
                       ? fileSystem.LiveSystem.Audio.GetFile(e.StatusClass.SoundFile)
                       : null;
        }
    }
}

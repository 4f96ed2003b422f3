/*
 * Turns the audio client's microphone trouble notifications into local client events for as long
 * as the returned subscription is held.
 */
using System;
using System.Reactive.Linq;

using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Client;

namespace Matrix.Workstation
{
    internal static class MicrophoneMonitor
    {
        public static IDisposable Run(NfnAudioClientService audioClient, ClientLocalEventCache clientLocalEventCache)
        {
            return Observable
                .FromEventPattern<bool>(h => audioClient.MicrophoneTrouble += h, h => audioClient.MicrophoneTrouble -= h)
                .Subscribe(e =>
                {
                    // True is reported as AlarmOn and false as Normal, so both raising and
                    // clearing are recorded as events for the same Microphone device.
                    var state = e.EventArgs ? EvntPlEnumState.AlarmOn : EvntPlEnumState.Normal;

                    clientLocalEventCache.Add(
                        new ClientLocalEvent(
                            "Microphone",
                            DeviceType.Client,
                            Status.Trouble,
                            state,
                            "Local Microphone".Translate(8964),
                            "Microphone Supervision".Translate(10045),
                            ""
                        ));
                });
        }
    }
}

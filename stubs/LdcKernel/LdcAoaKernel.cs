// Stand-in for the kernel's audio-over-network interop (namespace Matrix.Common.Interop.LdcAoaKernel):
// the targets of a page as the NFN audio client takes them. Plain records: there is no panel network
// to page here.
using System.Net;

namespace Matrix.Common.Interop.LdcAoaKernel
{
    /// <summary>A network paged through its first two gateways.</summary>
    public sealed class Network
    {
        public int Net { get; set; }

        public IPAddress PrimaryIP { get; set; }

        public IPAddress SecondaryIP { get; set; }
    }

    /// <summary>A PAM point of a node.</summary>
    public sealed class PamPoint
    {
        public int Net { get; set; }

        public int Node { get; set; }

        public int DSNum { get; set; }
    }

    /// <summary>The audio zones of a network: 1 at the index of each zone paged (zone number - 1).</summary>
    public sealed class Zone
    {
        public int Net { get; set; }

        public byte[] Zones { get; set; }
    }

    /// <summary>A digital voice command node paged in a mode (the audio group's type).</summary>
    public sealed class Dvc
    {
        public int Net { get; set; }

        public int Node { get; set; }

        public int Mode { get; set; }
    }
}

namespace Matrix.Common.Interop.LdcAoaKernel
{
    /// <summary>The states an audio page's connection passes through.</summary>
    public enum ConnectionState
    {
        CsIdle,
        CsConnecting,
        CsConnected,
        CsSessionOpening,
        CsSessionOpen,
        CsSessionOpened,
        CsAudioConnected,
        CsStatusChanged,
        CsStatusVaries,
        CsSessionClosing,
        CsSessionClosed,
        CsAudioDisconnected,
        CsDisconnecting,
        CsDisconnected,
        CsTerminating,
        CsTerminate,
        CsSessionError,
        CsInsufficientPriority,
        CsAudioNotActive,
        CsAllNetworksSessionsClosed,
        CsPreempted,
        CsUnavailable,
        CsSynchronizationFailure,
        CsSynchronized
    }

    /// <summary>What pre-empted a page.</summary>
    public enum PreemptionType
    {
        Force,
        Elapsed,
        Speak,
        Announce
    }
}

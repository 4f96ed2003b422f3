// Stand-in: the hardware key is a USB dongle read through the native kernel, which is not
// available. This stand-in reports that no key is present, so the brand is the default one and
// every check that needs a key stays in force.
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    public interface IHardwareKey
    {
        KeyEnumBrand Brand { get; }

        KeyEnumState State { get; }

        string SerialNumber { get; }

        string RegisteredOwner { get; }

        /// <summary>The installation that the key was issued for.</summary>
        string Installation { get; }

        KernelTime IssueDate { get; }

        /// <summary>The months that a trial key runs; 0 for a key that is no trial.</summary>
        int TrialMonths { get; }

        bool IsInternational { get; }

        bool CanUseWorkstation { get; }

        bool CanUseVersion4 { get; }

        bool CanUseNetLogic { get; }

        bool CanUseMultiMonitor { get; }

        bool CanUseTestMonitoring { get; }

        bool CanUlControl { get; }

        bool CanSmokeControl { get; }

        bool CanTextPage { get; }

        bool CanEmail { get; }

        bool CanAudioPage { get; }

        bool CanUlAudioPage { get; }

        /// <summary>Whether the key licenses the application type.</summary>
        bool IsValidAppType(AppType appType);
    }

    public sealed class HardwareKey : IHardwareKey
    {
        /// <summary>
        /// The brand that the key carries; Default when no key is present.
        /// </summary>
        public KeyEnumBrand Brand => KeyEnumBrand.Default;

        public KeyEnumState State => KeyEnumState.KEYST_MISSING_KEY;

        public string SerialNumber => string.Empty;

        public string RegisteredOwner => string.Empty;

        public string Installation => string.Empty;

        public KernelTime IssueDate => default(KernelTime);

        public int TrialMonths => 0;

        public bool IsInternational => false;

        public bool CanUseWorkstation => false;

        public bool CanUseVersion4 => false;

        public bool CanUseNetLogic => false;

        public bool CanUseMultiMonitor => false;

        public bool CanUseTestMonitoring => false;

        public bool CanUlControl => false;

        public bool CanSmokeControl => false;

        public bool CanTextPage => false;

        public bool CanEmail => false;

        public bool CanAudioPage => false;

        public bool CanUlAudioPage => false;

        public bool IsValidAppType(AppType appType) => false;
    }
}

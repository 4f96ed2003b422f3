/*
 * Exposes hardware key permissions as flags drawn from the key's state, capabilities and brand.
 * The first serial number seen by any instance is kept in a static field. IsValid requires the
 * current key to carry that same serial, to be available, to have no trial months, and to allow
 * version 4 and the workstation. CanUlControl and CanSmokeControl also depend on IsValid.
 * CanUseNetLogic and CanUseMultiMonitor are fixed at construction; every other flag reads the key
 * on each access.
 */
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    internal sealed class KeyPermissions
    {
        public KeyPermissions(IHardwareKey hardwareKey)
        {
            // HardwareKey must be assigned first, because the lines below and IsValid read it.
            HardwareKey = hardwareKey;
            // Only the first construction records a serial. Later instances keep it, so if a key
            // with a different serial is plugged in, IsValid turns false.
            InitialSerialNumber = InitialSerialNumber == UnsetHardwareKeyFlag ? HardwareKey.SerialNumber : InitialSerialNumber;
            // Captured once: CanUlControl, and through it IsValid, is evaluated here, so later key
            // changes do not update this flag.
            CanUseNetLogic = CanUlControl && HardwareKey.CanUseNetLogic;
            CanUseMultiMonitor = HardwareKey.CanUseMultiMonitor;
        }

        private const string UnsetHardwareKeyFlag = "UNSET";
        private static string InitialSerialNumber { get; set; } = UnsetHardwareKeyFlag;

        private IHardwareKey HardwareKey { get; }

        public bool IsValid => IsAvailable && InitialSerialNumber == HardwareKey.SerialNumber && HardwareKey.TrialMonths == 0 && CanUseVersion4 && CanUseWorkstation;
        public bool IsAvailable => HardwareKey.State == KeyEnumState.ksAvailable;
        public bool CanTextPage => HardwareKey.CanTextPage;
        public bool CanEmail => HardwareKey.CanEmail;

        public bool CanUlAudioPage => HardwareKey.CanUlAudioPage;
        public bool CanAudioPage => CanUlAudioPage || HardwareKey.CanAudioPage;

        public bool CanUseWorkstation => HardwareKey.CanUseWorkstation;
        public bool CanUseNetLogic { get; }
        public bool CanUseMultiMonitor { get; }
        public bool CanUseVersion4 => HardwareKey.CanUseVersion4;
        public bool CanUlControl => IsValid && HardwareKey.CanUlControl && (HardwareKey.IsInternational || WorkstationUlHardware.IsVerified);
        public bool CanAutomaticPrint => HardwareKey.Brand.CanAutomaticPrint();
        public bool CanReceiveBackgroundEvents => HardwareKey.Brand.CanReceiveBackgroundEvents();

        public bool CanBlockAcknowledge => HardwareKey.Brand.CanBlockAcknowledge();
        public bool CanSmokeControl => IsValid && HardwareKey.CanSmokeControl && WorkstationUlHardware.IsVerified;
        public bool CanSendTextPages => HardwareKey.Brand.CanBlockAcknowledge();
        public bool CanMonitorFan => HardwareKey.Brand.CanMonitorFan();
        public bool IsInternational => HardwareKey.IsInternational;
        public bool IsUKBrand => HardwareKey.Brand != KeyEnumBrand.Metasys ? false : true;
        public bool IsUlNotifier => HardwareKey.Brand == KeyEnumBrand.Matrix && WorkstationUlHardware.IsVerified;
    }
}

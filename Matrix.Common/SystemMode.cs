using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    /// <summary>
    /// A system mode as the alarm-signal and DCC features compare it: the kernel's mode, of which
    /// View, Operate and Admin are the modes of a ULC system.
    /// </summary>
    public struct SystemMode
    {
        private readonly SystemModeEnum mode;

        private SystemMode(SystemModeEnum mode)
        {
            this.mode = mode;
        }

        public static SystemMode View => SystemModeEnum.View;

        public static SystemMode Operate => SystemModeEnum.Operate;

        public static SystemMode Admin => SystemModeEnum.Admin;

        public static implicit operator SystemMode(SystemModeEnum mode) => new SystemMode(mode);

        public static bool operator ==(SystemMode left, SystemMode right) => left.mode == right.mode;

        public static bool operator !=(SystemMode left, SystemMode right) => left.mode != right.mode;

        public override bool Equals(object obj) => obj is SystemMode other && other.mode == mode;

        public override int GetHashCode() => (int)mode;
    }
}

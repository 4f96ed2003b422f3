using System.Collections.Generic;
using Matrix.Common;

namespace Matrix.Workstation
{
    public partial interface IMatrixDataCache
    {
        SmokeControlMode SmokeControlMode { get; }

        /// <summary>The seconds within which a smoke-control command must be verified.</summary>
        int SmokeControlTimeout { get; }

        IIcon GetIcon(int id);
    }

    /// <summary>
    /// The system's smoke-control options, and the icons by their key.
    /// </summary>
    public sealed partial class MatrixDataCache
    {
        private Dictionary<int, Icon> IconMap { get; } = new Dictionary<int, Icon>();

        public SmokeControlMode SmokeControlMode => MatrixData.SmokeControlMode;

        public int SmokeControlTimeout => MatrixData.SmokeControlTimeout;

        public IIcon GetIcon(int id) => IconMap.TryGetValue(id, out var icon) ? icon : null;
    }
}

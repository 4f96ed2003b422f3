using System;

namespace Matrix.Common
{
    /// <summary>
    /// The state that the programs of this PC share (SystemDataFile).
    /// </summary>
    public interface ISystemDataFile
    {
        SystemData Read();

        void WriteLastUpdate(DateTime? lastUpdate);
    }
}

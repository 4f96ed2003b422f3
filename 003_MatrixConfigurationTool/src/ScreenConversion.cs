using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// The conversion from a legacy screen to a new screen
    /// </summary>
    /// <remarks>
    /// <para>This is used to keep track of ids that were changed when they were moved from 4.x to 5.x.</para>
    /// </remarks>
    internal sealed class ScreenConversion : ImportConversion<DbScreen>
    {
        /// <summary>
        /// Pairs a legacy screen with its destination screen so later steps can map old screen keys
        /// to new ones.
        /// </summary>
        public ScreenConversion(DbScreen legacy, DbScreen @new) : base(legacy, @new)
        {
        }
    }
}

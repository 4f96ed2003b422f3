using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// The conversion from a legacy screen property to a new screen property
    /// </summary>
    /// <remarks>
    /// <para>This is used to keep track of ids that were changed when they were moved from 4.x to 5.x.</para>
    /// </remarks>
    internal sealed class ScreenPropertyConversion : ImportConversion<DbScreenProperty>
    {
        /// <summary>
        /// Pairs a legacy screen property with the one created in the destination, for use by later
        /// steps that need its new id.
        /// </summary>
        public ScreenPropertyConversion(DbScreenProperty legacy, DbScreenProperty @new) : base(legacy, @new)
        {
        }
    }
}

using Matrix.Common.Db;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// A row of the [ACSPointsExt] table of a VerifIre Tools .nup file: a point mapped to the
    /// annunciator control system.
    /// </summary>
    internal sealed class ACSPointsData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ACSPointsData"/> class.
        /// </summary>
        /// <param name="rs">The recordset that has the point data.</param>
        public ACSPointsData(IRecordset rs)
        {
            this.SourceLabel = rs["SourceLabel"]?.ToString().Trim();
        }

        /// <summary>
        /// Gets the label of the point's source zone.
        /// </summary>
        public string SourceLabel { get; }
    }
}

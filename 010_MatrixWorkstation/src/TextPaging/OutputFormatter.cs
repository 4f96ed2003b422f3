using Matrix.Common.Db;

namespace Matrix.Workstation.TextPaging
{
    /// <summary> An output text formatter. </summary>
    internal sealed class OutputFormatter : TextOutputFormatter
    {
        /// <inheritdoc />
        protected override bool IsAbbreviated => true;

        /// <inheritdoc />
        protected override string EndLine => " | ";
    }
}

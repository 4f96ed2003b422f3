using Matrix.Common;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// Interface for an object that is linked to an IconGraphicStore. 
    /// </summary>
    internal interface ILink
    {
        /// <summary>
        /// The type of link.
        /// </summary>
        DbIconLinkTypeEnum LinkType { get; }

        /// <summary>
        /// The name of the IconGraphicStore table.
        /// </summary>
        string FileName { get; }
    }
}

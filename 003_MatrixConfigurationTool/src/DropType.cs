namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Represents the type of drop.
    /// </summary>
    public enum DropType
    {
        /// <summary>
        /// Dropping onto.
        /// </summary>
        On,

        /// <summary>
        /// Dropping under.
        /// </summary>
        Under
    }
}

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
        Onto,

        /// <summary>
        /// Dropping under.
        /// </summary>
        Under,

        /// <summary>
        /// A drop on the strip under a tree item (ScreenTreeControl's Rectangle): the same as Under.
        /// </summary>
        Floor = Under,

        /// <summary>
        /// A drop on a tree item itself: the same as Onto.
        /// </summary>
        Device = Onto
    }
}

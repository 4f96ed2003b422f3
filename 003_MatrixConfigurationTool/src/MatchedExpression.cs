namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Represents the type of result from a point regex match.
    /// </summary>
    public enum MatchedExpression
    {
        /// <summary>
        /// The point matches the [D] regex.
        /// </summary>
        LoopDevice,

        /// <summary>
        /// The point matches the [M] regex.
        /// </summary>
        LoopModule,

        /// <summary>
        /// The point matches the [N.D] regex.
        /// </summary>
        NodeLoopDevice,

        /// <summary>
        /// The point matches the [N.M] regex.
        /// </summary>
        NodeLoopModule
    }
}

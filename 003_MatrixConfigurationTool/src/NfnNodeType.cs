namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Represents an interface to node types, which allows the code to show tailored
    /// dialogs based on the option settings of a node.
    /// </summary>
    internal enum NfnNodeType
    {
        /// <summary>
        /// AM2020 type.
        /// </summary>
        Am2020 = 3,

        /// <summary>
        /// AFP1010 type.
        /// </summary>
        Afp1010 = 4,

        /// <summary>
        /// AFP400 type.
        /// </summary>
        Afp400 = 9,

        /// <summary>
        /// UDACT type.
        /// </summary>
        Udact = 131
    }
}

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// One column of an editor grid: its header and the path of the value it shows on each item.
    /// </summary>
    internal sealed class PropertyDefinitionViewModel
    {
        /// <param name="isFrozen">The leading frozen columns stay in view when the grid scrolls sideways.</param>
        public PropertyDefinitionViewModel(string name, string propertyPath, bool isFrozen = true)
        {
            Name = name;
            PropertyPath = propertyPath;
            IsFrozen = isFrozen;
        }

        public string Name { get; }

        /// <summary>
        /// A binding path from the item, e.g. "LinkedMedia.Document" or "StatusClassIcons[2].Icon".
        /// </summary>
        public string PropertyPath { get; }

        public bool IsFrozen { get; }
    }
}

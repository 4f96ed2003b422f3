namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A node of a tree view that the view selects and expands.
    /// </summary>
    internal interface ISelectable
    {
        bool IsSelected { get; set; }

        bool IsExpanded { get; set; }
    }
}

/*
 * Exposes a floorplan item's name and placement, plus settable selection and expansion state.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    internal interface IFloorplanSystemItemViewModel
    {
        string Name { get; }

        bool IsPlaced { get; }

        bool IsSelected { get; set; }

        bool IsExpanded { get; set; }
    }
}

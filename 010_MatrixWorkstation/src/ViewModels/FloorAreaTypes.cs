/*
 * Numbering starts at 1, so Shaft is 6, and Label is an alias for FloorLabels (5).
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum FloorAreaTypes
    {
        Stairs = 1,
        InsideFloor ,
        InsideFloorFan ,
        InsideFloorDamper,
        FloorLabels,
        Shaft,
        Label = FloorLabels
    }
}

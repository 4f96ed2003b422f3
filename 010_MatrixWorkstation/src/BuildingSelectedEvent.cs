/*
 * Message carrying the id of a building that has been selected.
 */
namespace Matrix.Workstation
{
    #region Non-Shared Members

    internal sealed class BuildingSelectedEvent
    {
        public BuildingSelectedEvent(int buildingId)
        {
            BuildingId = buildingId;
        }

        public int BuildingId
        {
            get;
        }
    }

    #endregion
}

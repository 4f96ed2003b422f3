/*
 * Message carrying the id of a screen that has been selected.
 */
namespace Matrix.Workstation
{
    #region Non-Shared Members

    internal sealed class ScreenSelectedEvent
    {
        public ScreenSelectedEvent(int screenId)
        {
            ScreenId = screenId;
        }

        public int ScreenId
        {
            get;
        }
    }

    #endregion
}

/*
 * Builds the starting dock layout from views looked up by key in the content pane catalog. It
 * makes one primary item, a secondary tab group and a right tab group, and two of the right-hand
 * views depend on key permissions.
 */
using System.Linq;

namespace Matrix.Workstation.Views
{
  internal sealed class DefaultLayoutFactory
  {
    public DefaultLayoutFactory(Matrix.Common.KeyPermissions keyPermissions, ContentPaneCatalog contentPaneCatalog)
    {
      KeyPermissions = keyPermissions;
      ContentPaneCatalog = contentPaneCatalog;
    }

    private Matrix.Common.KeyPermissions KeyPermissions { get; }

    private ContentPaneCatalog ContentPaneCatalog { get; }

    public DockLayout Create()
    {
      // The primary item is not filtered, so it is passed on even when the catalog returns no view
      // for its key.
      var primaryTabGroup = GetDockItem("Floorplan");

      // Items whose view lookup returned null are dropped, so a missing view makes the group
      // shorter instead of leaving an empty tab in it.
      var secondaryTabGroup = new[]
      {
        GetDockItem("Overview"),
        GetDockItem("NavigationTree"),
        GetDockItem("NewEvents"),
        GetDockItem("AcknowledgedEvents")
      }.Where(v => v?.View != null).ToList();

      // A false permission puts null into the array, and the same null filter removes it. For
      // example, with neither permission the group keeps at most the other three views.
      var rightTabGroup = new[]
      {
        KeyPermissions.CanUlControl ? GetDockItem("Macros") : null,
        GetDockItem("DccNodeList"),
        KeyPermissions.CanUlAudioPage ? GetDockItem("EmergencyAudioGroups") : null,
        GetDockItem("SmokeOperations"),
        GetDockItem("SmokeControlDeviceStates")
      }.Where(v => v?.View != null).ToList();

      return new DockLayout(primaryTabGroup, secondaryTabGroup, rightTabGroup);
    }

    private DockLayout.DockItem GetDockItem(string viewKey)
    {
      return new DockLayout.DockItem(viewKey, ContentPaneCatalog.GetView(viewKey));
    }
  }
}

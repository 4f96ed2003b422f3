/*
 * Setup menu entry, passed the NetLogic view permission through its base class, that opens the
 * NetLogic pane or brings it forward.
 */
namespace Matrix.Workstation.NetLogic;

using Matrix.Common;
using Matrix.Workstation.Views;

internal sealed class NetLogicMenuItem : PermissionMenuItem
{
    public NetLogicMenuItem(ModularView modularView, NetLogicViewPermission viewPermission, KeyPermissions keyPermissions, IMessageDialog messageDialog)
        : base("NetLogic".TranslateUi(), viewPermission)
    {
        ModularView = modularView;
        KeyPermissions = keyPermissions;
        MessageDialog = messageDialog;
    }

    private ModularView ModularView { get; }

    private KeyPermissions KeyPermissions { get; }

    private IMessageDialog MessageDialog { get; }

    protected override void Execute()
    {
        // The licence is checked when the item is clicked, so the entry can appear without control
        // rights; the dialog title reuses the item's name.
        if (!KeyPermissions.CanUlControl)
        {
            MessageDialog.OpenMessage("Feature unavailable due to licensing".Translate(), Name);

            return;
        }

        ModularView.AddOrShow("NetLogic");
    }
}

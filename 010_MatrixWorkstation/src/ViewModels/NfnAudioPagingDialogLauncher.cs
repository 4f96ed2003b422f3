/*
 * Opens the audio paging window for one audio group after a chain of license, user permission,
 * key, group content and driver checks. A failing check shows a translated message and returns. An
 * already claimed current group or an uninitialized client returns silently instead. On success
 * the group is stored as NfnAudioSystem.CurrentAudioGroup before the factory's window is shown,
 * and that shared value blocks further launches until it is cleared.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Matrix.Common;
using Matrix.Common.Ui;
using Matrix.Workstation.Users;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class NfnAudioPagingDialogLauncher
    {
        public NfnAudioPagingDialogLauncher(IMessageDialog messageDialog, NfnAudioSystem nfnAudioSystem, NfnAudioClientService nfnAudioClient,
            IUserLoginService userLoginService, NfnAudioPagingWindowFactory nfnAudioPagingWindowFactory, KeyPermissions keyPermissions)
        {
            MessageDialog = messageDialog;
            NfnAudioSystem = nfnAudioSystem;
            NfnAudioClient = nfnAudioClient;
            UserLoginService = userLoginService;
            NfnAudioPagingWindowFactory = nfnAudioPagingWindowFactory;
            KeyPermissions = keyPermissions;
        }

        private IMessageDialog MessageDialog { get; }

        private NfnAudioSystem NfnAudioSystem { get; }

        private NfnAudioClientService NfnAudioClient { get; }

        private IUserLoginService UserLoginService { get; }

        private NfnAudioPagingWindowFactory NfnAudioPagingWindowFactory { get; }

        private KeyPermissions KeyPermissions { get; }

        public void Launch(int audioGroupId)
        {
            // FirstOrDefault gives null for an unknown id, and the null check comes after the
            // permission checks.
            var audioGroup = NfnAudioSystem.AudioGroups.FirstOrDefault(ag => ag.Id == audioGroupId);

            // Checks run in a fixed order and the first failure wins. For example, a user without
            // paging permission on an unlicensed system sees only the licensing message.
            if(!KeyPermissions.CanUlControl)
            {
                MessageDialog.OpenMessage("Feature unavailable due to licensing".Translate(10915), "Audio".Translate(6280));
                return;
            }

            if (!UserLoginService.User.Permissions.CanAudioPage)
            {
                MessageDialog.OpenMessage("Access Denied".Translate(6914), "");
                return;
            }

            if (!KeyPermissions.CanAudioPage)
            {
                MessageDialog.OpenMessage(MLStrings.InvalidKey, "");
                return;
            }

            if (audioGroup == null)
            {
                MessageDialog.OpenMessage("This audio group is empty".Translate(9675), "");
                return;
            }

            // Emergency groups need a further key permission beyond the one checked for ordinary
            // paging.
            if (audioGroup.IsEmergency && !KeyPermissions.CanUlAudioPage)
            {
                MessageDialog.OpenMessage(MLStrings.InvalidKey, "");
                return;
            }

            // A non-null current group means an earlier launch claimed it and it has not yet been
            // cleared, so this launch stops without a message.
            if (NfnAudioSystem.CurrentAudioGroup != null)
            {
                return;
            }

            if (!NfnAudioClient.HasAudioDriver)
            {
                MessageDialog.OpenMessage("Audio driver failed to initialize".Translate(6739), "");
                return;
            }

            if (!NfnAudioClient.IsInitialized)
            {
                return;
            }

            // Every group needs at least one network target before its type-specific target check.
            if (!audioGroup.PageTargets.Networks.Any())
            {
                MessageDialog.OpenMessage("This audio group is empty".Translate(9675), "");
                return;
            }

            // Node-based types need at least one node and Sequence needs at least one PAM point.
            // Any other group type passes with the network check alone.
            switch (audioGroup.GroupType)
            {
                case DbAudioGroupTypeEnum.Nac1:
                case DbAudioGroupTypeEnum.Speaker:
                case DbAudioGroupTypeEnum.Relay:
                case DbAudioGroupTypeEnum.Pager:
                    if (!audioGroup.PageTargets.Nodes.Any())
                    {
                        MessageDialog.OpenMessage("This audio group is empty".Translate(9675), "");
                        return;
                    }

                    break;
                case DbAudioGroupTypeEnum.Sequence:
                    {
                        if (!audioGroup.PageTargets.PamPoints.Any())
                        {
                            MessageDialog.OpenMessage("This audio group is empty".Translate(9675), "");
                            return;
                        }
                    }
                    
                    break;
            }

            // Claimed before the window is created, so a launch made meanwhile stops at the guard
            // above. The window view model clears it again when it exits.
            NfnAudioSystem.CurrentAudioGroup = audioGroup;

            NfnAudioPagingWindowFactory.Create(audioGroup).ShowOnCurrentScreen();
        }
    }
}

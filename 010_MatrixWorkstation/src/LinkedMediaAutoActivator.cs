/*
 * Automatically opens the media linked to a device when a highest-priority event update arrives;
 * disposing the returned subscription stops this. An update is ignored when the user cannot view,
 * when there is no event or it is already acknowledged at the client, or when it is not the newest
 * event and the workstation is not set to auto-activate after acknowledgment. Each remaining
 * auto-activated link is filtered by status class, file name and paging state, and its command is
 * queued on the UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using Matrix.Common;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    internal static class LinkedMediaAutoActivator
    {
        public static IDisposable Run(IEventAggregator eventAggregator, WorkstationData workstationData, DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory, NfnAudioSystem nfnAudioSystem, IUserLoginService userLoginService)
        {
            return eventAggregator.GetEvent<HighestPriorityEventUpdateEvent>().Subscribe(e =>
            {
                if (!userLoginService.User.Permissions.CanView)
                {
                    return;
                }

                if (e.Event == null || e.Event.IsClientAcknowledged)
                {
                    return;
                }

                if (!e.IsNewestEvent && !workstationData.AutoActivateAfterAck)
                {
                    return;
                }

                foreach (DeviceFileLink link in e.Event.Device.FileLinks.Where(fl => fl.IsAutoActivated))
                {
                    // A link applies only when its status class equals the event's and its file
                    // name is not blank.
                    if (link.StatusClassId != e.Event.StatusClass?.Id || string.IsNullOrWhiteSpace(link.FileName))
                    {
                        continue;
                    }

                    // While an audio page is being attempted, audio and video links are skipped;
                    // links of other types still open.
                    if (nfnAudioSystem.IsAttemptingPage && link.LinkType.In(DbIconLinkTypeEnum.Audio, DbIconLinkTypeEnum.Video))
                    {
                        continue;
                    }

                    NamedCommand command = deviceContextMenuViewModelFactory.GetLinkedMediaCommand(link, link, true);
                    // The command is built here but runs later, when the UI is idle, so several
                    // links may be queued from a single update.
                    Application.Current.InvokeUiIdle(() => command.Execute(null));
                }
            });
        }
    }
}

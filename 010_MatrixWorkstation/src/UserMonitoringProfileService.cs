/*
 * Tracks the active monitoring profile by storing its id in WorkstationData, and exposes lookups
 * of profiles, networks and status classes from the data cache. When the aggregator reports a user
 * change, the new user's profile becomes the active one.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;

    using Matrix.Common;
    using Matrix.Workstation.Users;

    internal sealed class UserMonitoringProfileService : IDisposable
    {
        public UserMonitoringProfileService(
            IEventAggregator eventAggregator, WorkstationData workstationData, IMatrixDataCache matrixDataCache
        ) {
            this.EventAggregator = eventAggregator;
            this.WorkstationData = workstationData;
            this.MatrixDataCache = matrixDataCache;

            // Users that are null or have no monitoring profile are filtered out, so switching to
            // such a user keeps the previously active profile.
            this.UserSubscription = this.EventAggregator.GetEvent<UserChangedEvent>()
                .Select(e => e.User)
                .Where(user => user?.MonitoringProfile != null)
                .Subscribe(this.OnUserChanged);
        }

        private IEventAggregator EventAggregator { get; }

        private WorkstationData WorkstationData { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        private IDisposable UserSubscription { get; }

        public int ActiveMonitoringProfile => this.WorkstationData.ActiveMonitoringProfile;

        public void Dispose() => this.UserSubscription.Dispose();

        public void Monitor(int monitoringProfileId) => this.WorkstationData.ActiveMonitoringProfile = monitoringProfileId;

        public IEnumerable<MonitoringProfile> GetMonitoringProfiles() => this.MatrixDataCache.MonitoringProfiles;

        /// <summary>
        /// Networks whose Address is 0 or lower are left out.
        /// </summary>
        public IEnumerable<INetwork> GetMonitoredNetworks() => this.MatrixDataCache.Networks.Where(n => n.Address > 0);

        public IEnumerable<StatusClass> GetMonitoredStatusClasses() =>
            this.MatrixDataCache.StatusClasses.Where(sc => !sc.Id.In(0, 6));

        public MonitoringProfile GetMonitoringProfile(int monitoringProfileId) =>
            this.MatrixDataCache.GetMonitoringProfile(monitoringProfileId);

        /// <summary>
        /// This is reached only for users with a profile, because of the filter in the constructor.
        /// </summary>
        private void OnUserChanged(User user) => this.Monitor(user.MonitoringProfile.Id);
    }
}

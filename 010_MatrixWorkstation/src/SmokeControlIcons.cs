/*
 * Holds the smoke control icons keyed by id and drives their verification when an icon is
 * switched. SetIconState hands the icon to SmokeControlVerification to start or clear a timer,
 * then records the new state and raises IconChanged. The verification poll starts in the
 * constructor and stops on Dispose. Dispose also resets verification for every held icon before
 * clearing the collection. The icons can be enumerated as ISmokeControlIcon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation
{
    internal sealed class SmokeControlIcons : IDisposable, IEnumerable<ISmokeControlIcon>
    {
        private static EventPriorityComparer EventComparer { get; } = new EventPriorityComparer();
        /// <summary>
        /// Keyed by icon Id; a lookup with an unknown id returns null instead of throwing.
        /// </summary>
        private Dictionary<int, SmokeControlIcon> Icons { get; set; } = new Dictionary<int, SmokeControlIcon>();

        public SmokeControlIcons(
            IMatrixDataCache matrixDataCache,
            IEventAggregator eventAggregator,
            SmokeControlVerification verification
        )
        {
            MatrixDataCache = matrixDataCache;
            EventAggregator = eventAggregator;
            Verification = verification;

            LoadIcons();
            EventSubscription = EventAggregator.GetEvent<EventUpdateEvent>()
                                               .Select(e => e.Event)
                                               .Subscribe(OnEventUpdate);
            VerificationRunner = Verification.Run();
        }

        private IEventAggregator EventAggregator { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private SmokeControlVerification Verification { get; }

        private IDisposable VerificationRunner { get; set; }
        private IDisposable EventSubscription { get; set; }

        /// <summary>
        /// True only in the DedicatedSmokeControlAndFieldMonitoring mode; the mode is read from the
        /// cache on each access.
        /// </summary>
        public bool IsDedicated => MatrixDataCache.SmokeControlMode == SmokeControlMode.DedicatedSmokeControlAndFieldMonitoring;

        public event EventHandler<SmokeControlIcon> IconChanged;

        public void Dispose()
        {
            // Verification is reset before the runner is disposed and the dictionary replaced, so
            // each icon gets a return-to-normal event and its timer is dropped.
            Icons.Values.ForEach(i => Verification.Reset(i));
            VerificationRunner?.Dispose();
            Icons = new Dictionary<int, SmokeControlIcon>();
            EventSubscription?.Dispose();
        }

        private void LoadIcons()
        {
            var icons = new List<SmokeControlIcon>();
            Icons = icons.ToDictionary(i => i.Id);
        }

        public ISmokeControlIcon GetIcon(int iconId)
        {
            return Icons.GetValueOrDefault(iconId);
        }

        private void OnEventUpdate(IEvent e)
        {
            // Only events with PointActive, ZoneOn or Reset status, or whose off-normal status
            // class id is 5, pass this filter.
            if (!e.StatusId.In(Status.PointActive, Status.ZoneOn, Status.Reset) &&
                e.OffnormalStatusClass.Id != 5)
            {
                return;
            }

            foreach (var icon in Icons.Values)
            {
                MatrixDataCache.GetIcon(icon.Id);
            }
        }

        public void SetIconState(int iconId, SmokeControlIconState state)
        {
            SmokeControlIcon icon = Icons.GetValueOrDefault(iconId);
            // Setting an unknown id or the icon's current state does nothing: no verification call
            // and no IconChanged.
            if (icon != null && state != icon.State)
            {
                switch (state)
                {
                    case SmokeControlIconState.On:
                        Verification.VerifyOn(icon);
                        break;
                    case SmokeControlIconState.Off:
                        Verification.VerifyOff(icon);
                        break;
                    // Auto clears any pending verification without starting a new one.
                    case SmokeControlIconState.Auto:
                        Verification.Reset(icon);
                        break;
                }

                // State is stored after the verification call, so the verifier still sees the
                // icon's previous state during that call.
                icon.State = state;
                IconChanged?.Invoke(this, icon);
            }
        }

        #region IEnumerable

        public IEnumerator<ISmokeControlIcon> GetEnumerator()
        {
            return Icons.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }

    internal sealed class SmokeControlIcon : ISmokeControlIcon
    {
        public SmokeControlIcon(IIcon icon, bool isSmokeControlScreen)
        {
            Id = icon.Id;
            Caption = icon.Caption;
            IsSmokeControlScreen = isSmokeControlScreen;
        }

        public int Id { get; }
        public string Caption { get; }
        public bool IsSmokeControlScreen { get; }
        public SmokeControlIconState State { get; set; }

        public string StateName
        {
            get
            {
                // Any state other than On or Off, including Auto, is shown as Auto.
                if (State == SmokeControlIconState.On)
                {
                    return "On".Translate(3510);
                }
                if (State == SmokeControlIconState.Off)
                {
                    return "Off".Translate(3512);
                }

                return "Auto".Translate(1982);
            }
        }

        public IEvent TroubleEvent { get; set; }

        /// <summary>
        /// Read by the verification timers; setting the flag that matches a pending timer ends that
        /// verification on the next poll.
        /// </summary>
        public bool IsOnVerified { get; set; }
        public bool IsOffVerified { get; set; }
    }
}

/*
 * Listens to every event update published through the Prism event aggregator and keeps one
 * NfnAudioInput per active PAM point, keyed by device key. InputActivated fires when a PAM point
 * first goes off-normal, and InputDeactivated fires when it clears or is deleted. NfnAudioNetwork
 * instances subscribe to both events to choose their channel holders. Dispose ends the aggregator
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Prism.Events;

namespace Matrix.Workstation
{
    /// <summary>
    /// Tracks the highest priority active audio inputs across the entire audio system using a sorted dictionary
    /// </summary>
    internal sealed class NfnAudioInputActivationMonitor : IDisposable
    {
        private readonly ValueSortedDictionary<string, NfnAudioInput> _activeInputs = new ValueSortedDictionary<string, NfnAudioInput>(new NfnAudioInput.PriorityComparer());

        public NfnAudioInputActivationMonitor(IEventAggregator eventAggregator, NfnAudioSystem audioSystem)
        {
            EventAggregator = eventAggregator;
            AudioSystem = audioSystem;
            EventSubscription = EventAggregator.GetEvent<EventUpdateEvent>()
                .Select(e => e.Event)
                .Subscribe(OnEventUpdate);
        }

        public event EventHandler<NfnAudioInput> InputActivated;

        public event EventHandler<string> InputDeactivated;

        private IDisposable EventSubscription { get; }

        public void Dispose()
        {
            EventSubscription.Dispose();
        }

        private IEventAggregator EventAggregator { get; }

        private NfnAudioSystem AudioSystem { get; }

        private void OnEventUpdate(IEvent e)
        {
            // Only control-point-on and point-active statuses of PAM point devices matter here;
            // troubles and other device types are dropped.
            if (!e.StatusId.In(Db.Status.ControlPointOn, Db.Status.PointActive) || e.Device.DeviceType.Id != Db.DeviceType.PamPoint)
            {
                return;
            }

            // Nothing is added or removed while the system has no audio groups.
            if (!AudioSystem.AudioGroups.Any())
            {
                return;
            }

            if (e.IsDeleted || !e.IsOffnormal)
            {
                // The event is raised only if the key was being tracked, so repeated clears give a
                // single notification.
                if (_activeInputs.Remove(e.Device.Key))
                {
                    InputDeactivated?.Invoke(this, e.Device.Key);
                }
            }
            else
            {
                // A PAM point that is already tracked keeps its first NfnAudioInput, and a
                // repeated activation raises nothing. Addresses that yield no input number are
                // ignored.
                if (!_activeInputs.ContainsKey(e.Device.Key))
                {
                    int? inputNumber = Nfn.GetPamPointInput(e.Device.Address);
                    if (inputNumber != null)
                    {
                        NfnAudioGroup currentAudioGroup = AudioSystem.CurrentAudioGroup;
                        // The group stays null unless the current audio group claims this device
                        // and input. NfnAudioGroup.IsAvailable then treats the input as held by
                        // another group.
                        NfnAudioGroup audioGroup = null;
                        if (currentAudioGroup?.HasInput(e.Device.Key, inputNumber.Value) ?? false)
                        {
                            audioGroup = AudioSystem.CurrentAudioGroup;
                        }

                        int priority = AudioSystem.GetInputPriority(inputNumber.Value);
                        NfnAudioInput activeInput = new NfnAudioInput(e.Device.Key, e.Network.Address, inputNumber.Value, priority, audioGroup);
                        _activeInputs.Add(e.Device.Key, activeInput);
                        InputActivated?.Invoke(this, activeInput);
                    }
                }
            }
        }
    }
}

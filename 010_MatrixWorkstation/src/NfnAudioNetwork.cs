/*
 * Tracks, for one network number, the active inputs reported by NfnAudioInputActivationMonitor and
 * exposes the highest-priority one as ChannelHolder. Activations on other networks are ignored.
 * Each change of holder raises ChannelHolderChanged, which NfnAudioGroup passes on as
 * IsAvailableChange. Dispose detaches this network from the monitor's events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Prism.Events;

namespace Matrix.Workstation
{
    /// <summary>
    /// Detects network level priority affecting overall audio system priority
    /// </summary>
    internal sealed class NfnAudioNetwork : IDisposable
    {
        private readonly ValueSortedDictionary<string, NfnAudioInput> _activeInputs = new ValueSortedDictionary<string, NfnAudioInput>(StringComparer.Ordinal, new NfnAudioInput.PriorityComparer());
        private NfnAudioInput _channelHolder;

        public NfnAudioNetwork(int id, NfnAudioInputActivationMonitor inputActivationMonitor)
        {
            Id = id;
            InputActivationMonitor = inputActivationMonitor;
            InputActivationMonitor.InputActivated += OnInputActivated;
            InputActivationMonitor.InputDeactivated += OnInputDeactivated;
        }

        public event EventHandler ChannelHolderChanged;

        private int Id { get; }

        private NfnAudioInputActivationMonitor InputActivationMonitor { get; }

        /// <summary>
        /// Highest priority input affecting this network regardless of audio group
        /// </summary>
        public NfnAudioInput ChannelHolder
        {
            get => _channelHolder;
            private set
            {
                // Because the comparison is by reference, the event fires only when a different
                // input object takes over or the last input leaves and the holder becomes null.
                if (!ReferenceEquals(_channelHolder, value))
                {
                    _channelHolder = value;
                    ChannelHolderChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void OnInputActivated(object sender, NfnAudioInput input)
        {
            if (input.Network == Id)
            {
                _activeInputs.Add(input.Key, input);
                // The first value in PriorityComparer order has the smallest Priority number. That
                // input blocks any other group whose own Priority is equal or larger.
                ChannelHolder = _activeInputs.Values.FirstOrDefault();
            }
        }

        private void OnInputDeactivated(object sender, string key)
        {
            // Deactivations carry no network number, so every network tries the removal; only the
            // network that held the key recomputes its holder.
            if (_activeInputs.Remove(key))
            {
                ChannelHolder = _activeInputs.Values.FirstOrDefault();
            }
        }

        public void Dispose()
        {
            InputActivationMonitor.InputActivated -= OnInputActivated;
            InputActivationMonitor.InputDeactivated -= OnInputDeactivated;
        }
    }
}

using System;
using System.Collections.Generic;

namespace Matrix.Workstation
{
    /// <summary>
    /// An active PAM point input, with the priority used to rank it against other inputs on its
    /// network.
    /// </summary>
    internal sealed class NfnAudioInput
    {
        public NfnAudioInput(string key, int network, int inputNumber, int priority, NfnAudioGroup audioGroup)
        {
            Key = key;
            Network = network;
            InputNumber = inputNumber;
            Priority = priority;
            AudioGroup = audioGroup;
        }

        /// <summary>
        /// The <see cref="Common.Device.Key"/> value
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Gets or sets network affected
        /// </summary>
        public int Network { get; }

        /// <summary>
        /// Gets or sets NFN input number, PAM Point or zone, compared to any <see cref="NfnAudioInputMask"/> range
        /// </summary>
        public int InputNumber { get; }

        /// <summary>
        /// Gets or sets input priority to use when determining which input to allocate a channel
        /// </summary>
        public int Priority { get; }

        /// <summary>
        /// Reference to the associated <see cref="NfnAudioGroup"/>
        /// </summary>
        public NfnAudioGroup AudioGroup { get; }

        /// <summary>
        /// Efficient comparison by priority for internal sorted collection
        /// </summary>
        public sealed class PriorityComparer : IComparer<NfnAudioInput>
        {
            public int Compare(NfnAudioInput x, NfnAudioInput y)
            {
                if (x == null || y == null)
                {
                    return Comparable.NullCompare(x, y);
                }

                // Ascending order, so the lowest priority value comes first.
                int compare = x.Priority.CompareTo(y.Priority);
                if (compare == 0)
                {
                    // Ties are broken by hash code so that distinct inputs do not compare equal.
                    // Two equal hashes still compare as 0.
                    compare = x.GetHashCode().CompareTo(y.GetHashCode());
                }

                return compare;
            }
        }
    }
}

/*
 * Ordered, enumerable list of properties for one device, as read from a single reply packet.
 * IsAppended tells consumers whether these rows continue a page begun by an earlier packet rather
 * than replacing it.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenPropertyPage : IEnumerable<IxdaRenProperty>
    {
        internal IxdaRenPropertyPage(string key, bool append)
        {
            DeviceId = key;
            IsAppended = append;
            Properties = new List<IxdaRenProperty>();
        }

        private List<IxdaRenProperty> Properties { get; }

        public string DeviceId { get; }

        public bool IsAppended { get; }

        /// <summary>
        /// Internal, so only code in this assembly fills a page; others only enumerate it.
        /// </summary>
        internal void Add(IxdaRenProperty property)
        {
            Properties.Add(property);
        }

        public IEnumerator<IxdaRenProperty> GetEnumerator() => Properties.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

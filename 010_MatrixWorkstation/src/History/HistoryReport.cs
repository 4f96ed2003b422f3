/*
 * Holds a report's results as object trees: networks contain nodes, nodes contain devices, and
 * screens form their own hierarchy that refers to the same device objects. Only devices and status
 * classes store counts and dates, which the generator fills in. Networks, nodes and screens
 * compute theirs each time they are read, by summing or taking the maximum over their children. So
 * their totals always match the current device values.
 */
namespace Matrix.Workstation.History {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal sealed class HistoryReport {
        public HistoryReport(IEnumerable<Network> networkEventStatistics, Screen screenEventStatistics, IEnumerable<StatusClass> statusClassStatistics, IEnumerable<Device> activeDeviceStatistics)
        {
            NetworkEventStatistics = networkEventStatistics;
            ScreenEventStatistics = screenEventStatistics;
            StatusClassStatistics = statusClassStatistics;
            ActiveDeviceStatistics = activeDeviceStatistics;
        }


        public IEnumerable<Network> NetworkEventStatistics { get; }


        public Screen ScreenEventStatistics { get; }


        public IEnumerable<StatusClass> StatusClassStatistics { get; }


        public IEnumerable<Device> ActiveDeviceStatistics { get; }




        public sealed class Network {
            public Network(int id, string name)
            {
                Id = id;
                Name = name;
            }


            public int Id { get; }


            public string Name { get; }


            public ICollection<Node> Nodes { get; } = new List<Node>();


            /// <summary>
            /// Sum over an empty sequence already returns 0, so the count check only skips the
            /// call. For example, nodes with 3 and 5 events give 8.
            /// </summary>
            public int EventCount => Nodes.Count > 0 ? Nodes.Sum(d => d.EventCount) : 0;


            /// <summary>
            /// Max over nullable DateTime skips nulls and returns null for an empty or all-null
            /// collection. So a network with no recorded events reports no date.
            /// </summary>
            public DateTime? MostRecentEvent => Nodes.Max(d => d.MostRecentEvent);
        }




        public sealed class Node {
            public Node(string address, string alias, Network network)
            {
                Address = address;
                Alias = alias;
                Network = network;
            }


            public string Address { get; }


            public string Alias { get; }


            public Network Network { get; }


            public ICollection<Device> Devices { get; } = new List<Device>();


            public int EventCount => Devices.Count > 0 ? Devices.Sum(d => d.EventCount) : 0;


            public DateTime? MostRecentEvent => Devices.Max(d => d.MostRecentEvent);
        }




        public sealed class Screen {
            /// <summary>
            /// Builds one Screen for each sub-screen of the source, recursively, and passes itself
            /// as the parent. Only the screen built with a null parent argument has no Parent.
            /// </summary>
            public Screen(IScreen screen, Screen parent)
            {
                Id = screen.Id;
                Name = screen.Name;
                Parent = parent;
                foreach (var sub in screen.Screens) {
                    Screens.Add(new Screen(sub, this));
                }
            }


            public int Id { get; }


            public string Name { get; }


            public Screen Parent { get; }


            public ICollection<Device> Devices { get; } = new List<Device>();


            public ICollection<Screen> Screens { get; } = new List<Screen>();


            /// <summary>
            /// Counts only devices attached directly to this screen. Events of devices on its
            /// sub-screens are not added in.
            /// </summary>
            public int EventCount => Devices.Count > 0 ? Devices.Sum(d => d.EventCount) : 0;


            public DateTime? MostRecentEvent => Devices.Max(d => d.MostRecentEvent);
        }




        /// <summary>
        /// A device belongs to exactly one node. It can also appear in several screens, and its Key
        /// identifies it across both trees.
        /// </summary>
        public sealed class Device {
            public Device(string address, IEnumerable<int> screenIds, Node node)
            {
                Address = address;
                ScreenIds = screenIds;
                Node = node;
                Key = GetKey(node.Network.Id, node.Address, address);
            }


            public string Address { get; }


            public string Description { get; set; }


            /// <summary>
            /// Stored as given. When the generator builds it from a deferred query, the query runs
            /// again on each enumeration.
            /// </summary>
            public IEnumerable<int> ScreenIds { get; }


            public Node Node { get; }


            public int EventCount { get; set; }


            public DateTime? MostRecentEvent { get; set; }


            public string Key { get; }


            /// <summary>
            /// For example, network 2, node "14" and device "3" give "2|14|3". The generator uses
            /// this same method to match history rows to devices.
            /// </summary>
            public static string GetKey(int network, string node, string device) => string.Format("{0}|{1}|{2}", network, node, device);
        }




        /// <summary>
        /// Per-class counters that the generator sets directly. Unlike devices, they are not
        /// grouped under any parent.
        /// </summary>
        public sealed class StatusClass {
            public StatusClass(string name)
            {
                Name = name;
            }


            public string Name { get; }


            public int EventCount { get; set; }


            public DateTime? MostRecentEvent { get; set; }
        }
    }
}

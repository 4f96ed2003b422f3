/*
 * Reads a PCI tools export file into nodes, each carrying its devices with addresses rewritten
 * into fixed-width forms. Import first rewrites the file in place to strip a leading version line
 * and note lines, then streams the XML and builds one PciNode per Node element. Within a node,
 * zone labels from a Zones section are collected and appended to the descriptions of later points
 * whose zone matches. Points under the loop, ring, virtual and network-point sections become
 * devices, and each device's address format depends on its alias prefix or ring.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    internal sealed class PciToolsDatabase
    {
        public PciToolsDatabase(string databasePath)
        {
            DatabasePath = databasePath;
        }

        private string DatabasePath { get; }

        /// <summary>
        /// Only the extension is checked, case-insensitively; the file's existence and contents are
        /// not.
        /// </summary>
        public bool IsValid => DatabasePath.EndsWith(".pci", StringComparison.OrdinalIgnoreCase);

        public IEnumerable<PciNode> Import()
        {
            // Must run before the reader opens the file, because it overwrites the file at
            // DatabasePath.
            RemoveVersionAndNotes();

            var nodes = new List<PciNode>();
            using (var xmlReader = new XmlTextReader(DatabasePath))
            {
                // A null resolver stops the reader from fetching external resources such as
                // referenced DTDs.
                xmlReader.XmlResolver = null;

                while (xmlReader.Read())
                {
                    // ImportNode consumes the reader up to this node's closing tag, so the outer
                    // loop resumes after it.
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == PciElementName.Node)
                    {
                        nodes.Add(ImportNode(xmlReader));
                    }
                }
            }

            return nodes;
        }

        private static PciNode ImportNode(XmlReader xmlReader)
        {
            var name = xmlReader.GetAttribute(PciAttribute.Name);
            // Takes the second space-separated word, for example "7" from "Node 7"; a name with no
            // space makes the index throw IndexOutOfRangeException.
            var nodeNumber = name?.Split(' ')[1];

            // Always use three digits for a node number.
            var address = string.Empty;
            if (nodeNumber != null)
            {
                // For example, "7" becomes "N007"; a non-numeric word makes Convert.ToInt32 throw
                // FormatException.
                address = $"N{Convert.ToInt32(nodeNumber.Trim()):000}";
            }

            var node = new PciNode { Name = name, Address = address };

            // Maps a zone's ActKey to its label; TryAdd keeps the first label when a key repeats,
            // and a point without an ActKey throws because dictionary keys cannot be null.
            var zones = new Dictionary<string, string>();
            while (xmlReader.Read())
            {
                // The loop stops on the node's own end tag, leaving the reader there for Import.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == PciElementName.Node)
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlReader.Name == PciElementName.Zones)
                    {
                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == PciElementName.Zones)
                            {
                                break;
                            }

                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == PciElementName.Point)
                            {
                                var zoneKey = xmlReader.GetAttribute(PciAttribute.ActKey);
                                zones.TryAdd(zoneKey, xmlReader.GetAttribute(PciAttribute.Label));
                            }
                        }
                    }

                    // After the Zones loop the reader sits on the Zones end tag, which is not in
                    // this list, so the code falls through to continue.
                    if (xmlReader.Name != PciElementName.Loop
                     && xmlReader.Name != PciElementName.Ring0
                     && xmlReader.Name != PciElementName.Ring1
                     && xmlReader.Name != PciElementName.Virtuals
                     && xmlReader.Name != PciElementName.NetPoints)
                    {
                        continue;
                    }

                    // Points are read until the first end tag that is not a Point's, which is
                    // normally the section's closing tag.
                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name != PciElementName.Point)
                        {
                            break;
                        }

                        if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == PciElementName.Point)
                        {
                            // The alias decides which address format is built below.
                            var aliasPoint = xmlReader.GetAttribute(PciAttribute.ActKey) ?? string.Empty;

                            // If the Label attribute is missing, the null-conditional call leaves
                            // Description null.
                            var device = new PciDevice
                            {
                                Description = xmlReader.GetAttribute(PciAttribute.Label)
                                                ?.DefaultIfEmpty(xmlReader.GetAttribute(aliasPoint)),

                                Type = PciToolsDeviceType.None
                            };

                            // Convert.ToInt32 turns a missing RingId into 0, so such points go
                            // through the non-ring-3 branch.
                            var ringId = Convert.ToInt32(xmlReader.GetAttribute(PciAttribute.RingId));
                            var pointId = xmlReader.GetAttribute(PciAttribute.PointId) ?? string.Empty;

                            // Panel circuits: for example, "XR5" becomes "XR 05".
                            if (aliasPoint.StartsWith("XR", StringComparison.OrdinalIgnoreCase))
                            {
                                device.Address = $"XR {Convert.ToInt32(aliasPoint.Substring(2)):00}";
                                device.Type = PciToolsDeviceType.PanelCircuit;
                            }
                            else if (aliasPoint.StartsWith("VP", StringComparison.OrdinalIgnoreCase))
                            {
                                // For example, "VP12" becomes "VPT0012", and the type stays None.
                                device.Address = $"VPT{Convert.ToInt32(aliasPoint.Substring(2)):0000}";
                            }
                            else if (aliasPoint.StartsWith("NP", StringComparison.OrdinalIgnoreCase))
                            {
                                // For example, "NP3" becomes "NP  0003" with two spaces, and the
                                // type stays None.
                                device.Address = $"NP  {Convert.ToInt32(aliasPoint.Substring(2)):0000}";
                            }
                            else if (ringId != 3)
                            {
                                if (pointId.Contains("Z", "I", "O"))
                                {
                                    // The alias is split on dots. The first two parts are padded
                                    // to two and three digits, for example "1.23" gives "01" and
                                    // "023". The third part is divided into its TrimLength(1) text
                                    // and the number left after removing that text, which is
                                    // padded to two digits.
                                    var parts = aliasPoint.Split('.');
                                    string aa = $"{Convert.ToInt32(parts[0]):00}";
                                    string bbb = $"{Convert.ToInt32(parts[1]):000}";

                                    var tempBC = parts[2].TrimLength(1);
                                    string cc = $"{Convert.ToInt32(parts[2].Replace(tempBC, string.Empty)):00}";

                                    device.Address = aa + bbb + tempBC + cc;

                                    // The type becomes ConventionalZone only when the alias
                                    // contains Z; otherwise it stays None.
                                    if (aliasPoint.Contains("Z"))
                                    {
                                        device.Type = PciToolsDeviceType.ConventionalZone;
                                    }
                                }
                            }
                            else
                            {
                                // Ring 3 points take their type from ModuleType. A missing
                                // ModuleType defaults to -1, and that or an empty ActKey skips the
                                // point without adding a device.
                                var moduleTypeStr = xmlReader.GetAttribute(PciAttribute.ModuleType) ?? "-1";
                                string actualKey = xmlReader.GetAttribute(PciAttribute.ActKey) ?? string.Empty;

                                var moduleType = Convert.ToInt32(moduleTypeStr);
                                if (moduleType < 0 || string.IsNullOrEmpty(actualKey))
                                {
                                    continue;
                                }
                                
                                // The integer is cast straight to the enum, so values without a
                                // named member pass through unchanged.
                                device.Type = (PciToolsDeviceType)moduleType;

                                // For "L1M23", splitting on L, M and D gives ["1", "23"], which
                                // are padded to "01" and "023". Splitting the key by those number
                                // strings leaves ["L", "M"], so the address is "L01M023".
                                var keys = actualKey.Split(new[] { 'L', 'M', 'D' }, StringSplitOptions.RemoveEmptyEntries);
                                string ll = $"{Convert.ToInt32(keys[0]):00}";
                                string mmm = $"{Convert.ToInt32(keys[1]):000}";

                                var parts = actualKey.Split(keys, StringSplitOptions.RemoveEmptyEntries);
                                device.Address = parts[0] + ll + parts[1] + mmm;
                            }

                            // Zone labels are keyed like "Z5", so the point's Zone number is
                            // prefixed with Z to match. Points whose zone was not in an earlier
                            // Zones section get no suffix.
                            var zoneNum = xmlReader.GetAttribute(PciAttribute.Zone);
                            if (zones.ContainsKey($"Z{zoneNum}"))
                            {
                                device.Description += $" {zones[$"Z{zoneNum}"].Trim()}";
                            }

                            node.Devices.Add(device);
                        }
                    }
                }
            }

            return node;
        }

        /// <summary>
        /// Drops the first line when it is a version line, and drops any line starting with NOTES
        /// together with the line after it, so the XML reader never sees them.
        /// </summary>
        private void RemoveVersionAndNotes()
        {
            // A filtered copy is written to a temp file, which then replaces the original.
            var tempFile = Path.GetTempFileName();
            using (var reader = new StreamReader(DatabasePath))
            using (var writer = new StreamWriter(tempFile, false, Encoding.UTF8))
            {
                var line = reader.ReadLine();
                // Only the first line is checked for the version tag, case-insensitively.
                if (line != null && line.ToUpperInvariant().StartsWith("<VERSION"))
                {
                    line = reader.ReadLine();
                }

                while (line != null)
                {
                    // A NOTES line and the line after it are both dropped. The line that follows
                    // them is written without being checked for NOTES, and at end of file an empty
                    // line is written instead.
                    if (line.ToUpperInvariant().StartsWith("<NOTES"))
                    {
                        reader.ReadLine();
                        line = reader.ReadLine();
                    }

                    writer.WriteLine(line);
                    line = reader.ReadLine();
                }
            }

            // If the copy throws, the delete below is never reached and the temp file stays.
            File.Copy(tempFile, DatabasePath, true);
            File.Delete(tempFile);
        }

        /// <summary>
        /// Attribute names read from Node and Point elements.
        /// </summary>
        private static class PciAttribute
        {
            internal const string Name = "Name";

            internal const string ActKey = "ActKey";

            /// <summary>
            /// The point description
            /// </summary>
            internal const string Label = "Label";

            internal const string PointId = "PointId";

            internal const string RingId = "RingId";

            /// <summary>
            /// The zone id of the device
            /// </summary>
            internal const string Zone = "Zone";

            internal const string ModuleType = "ModuleType";
        }

        /// <summary>
        /// Element names that ImportNode matches by exact, case-sensitive comparison.
        /// </summary>
        private static class PciElementName
        {
            internal const string Node = "Node";
            internal const string Zones = "Zones";
            internal const string Ring0 = "Ring0";
            internal const string Ring1 = "Ring1";
            internal const string Point = "Point";
            internal const string Loop = "Loop";
            internal const string Virtuals = "Virtuals";
            internal const string NetPoints = "NetPoints";
        }
    }

    /// <summary>
    /// Parsed result of one Node element; Address is empty when the Node has no Name attribute.
    /// </summary>
    internal sealed class PciNode
    {
        public string Name { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// ImportNode fills this list in document order.
        /// </summary>
        public List<PciDevice> Devices { get; } = new List<PciDevice>();
    }

    /// <summary>
    /// Address holds the fixed-width form built from the alias or ring key, and Type is None unless
    /// a branch in ImportNode sets it.
    /// </summary>
    internal sealed class PciDevice
    {
        public string Address { get; set; }

        public string Description { get; set; }

        public string PointAlias { get; set; }

        public PciToolsDeviceType Type { get; set; }
    }
}

using System;
using System.IO;
using System.Xml;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Convert a Matrix Database to an Xml file
    /// </summary>
    internal sealed class MatrixDatabaseToXmlConverter
    {
        #region Constants

        private const string TagMatrix = "Matrix";
        private const string TagLocation = "Location";
        private const string TagTimstamp = "TimeStamp";
        private const string TagAddressing = "Addressing";
        private const string TagNetwork = "Network";
        private const string TagGateways = "Gateways";
        private const string TagGateway = "Gateway";
        private const string TagNodes = "Nodes";
        private const string TagNode = "Node";
        private const string TagDevice = "Device";
        private const string TagDisplay = "Display";
        private const string TagStatusclasses = "StatusClasses";
        private const string TagStatusclass = "StatusClass";
        private const string TagSystemmode = "SystemMode";

        private const string AttIp = "IP";
        private const string AttTime = "Time";
        private const string AttNumber = "Number";
        private const string AttDescription = "Description";
        private const string AttApptype = "AppType";
        private const string AttName = "Name";
        private const string AttNodetype = "NodeType";
        private const string AttKey = "Key";
        private const string AttPointaddress = "Point";
        private const string AttAutonavigate = "AutoNavigate";
        private const string AttDevicetype = "DeviceType";
        private const string AttClass = "Class";
        private const string AttNumdescription = "NumDescription";
        private const string AttIconcolor = "IconColor";
        private const string AttWavefile = "WaveFile";
        private const string AttError = "Error";
        private const string AttErrorMsg = "Retreive Data Failed";

        #endregion

        private XmlDocument XmlDoc { get; } = new XmlDocument();

        public MatrixDatabaseToXmlConverter(string file, IMatrixDB matrixDb, IMatrixFileSystem fileSystem)
        {
            FileName = file;
            MatrixDb = matrixDb;
            FileSystem = fileSystem;
        }

        private IMatrixDB MatrixDb { get; }

        private IMatrixFileSystem FileSystem { get; }

        private string FileName { get; }

        /// <summary>
        /// Create the database that describes the Matrix System
        /// </summary>
        public void CreateDatabase()
        {
            //On Exception log error.  This will prevent the process 
            //from crashing

            try
            {
                //Create and Add the declation to the document
                //Example: <?xml version="1.0" encoding="UTF-8"?>
                var xmlDeclaration = InitXmlDoc();
                // The declaration must be the first child of the document, so it is appended
                // before the root element; XmlDocument rejects a declaration added after an
                // element.
                XmlDoc.AppendChild(xmlDeclaration);

                // Child order here is the order written to the file: SystemMode, Location,
                // TimeStamp, Addressing, Display. Readers that expect this layout rely on it.
                var matrixNode = XmlDoc.CreateElement(TagMatrix);
                matrixNode.AppendChild(AddSystemMode());
                matrixNode.AppendChild(AddDbLocation());
                matrixNode.AppendChild(AddTimeStamp());
                matrixNode.AppendChild(AddNetworks());
                matrixNode.AppendChild(AddDisplay());
                XmlDoc.AppendChild(matrixNode);

                // The file is written only if every step above succeeded; an exception outside the
                // per-section handlers leaves no file and is only logged.
                XmlDoc.Save(this.FileName);
            }
            catch (Exception e)
            {
                // Exceptions are swallowed after logging, so a caller cannot tell from this method
                // whether the file was written.
                LoggerProvider.Current.Log(e);
            }
        }

        /// <summary>
        /// Create the xml declaration of the document
        /// </summary>
        /// <returns>The XmlNode representing the xml declaration</returns>
        private XmlNode InitXmlDoc()
        {
            return XmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
        }

        private XmlElement AddSystemMode()
        {
            // The numeric value of the mode enum is written, so renumbering that enum changes what
            // existing readers see.
            var mode = SystemModeInfo.GetMode(FileSystem.ConfigurationSystem.MatrixDataFile);
            var tag = XmlDoc.CreateElement(TagSystemmode);
            AddAttribute(tag, "Value", ((int)mode).ToString());

            return tag;
        }

        /// <summary>
        /// Create a XmlElement that represents the local IP address.  This is
        /// useful if the configuration software needs to distinguish databases that exist on the 
        /// local machine
        /// </summary>
        /// <returns>An Xml element representing the location tag and attributes</returns>
        private XmlElement AddDbLocation()
        {
            var locationNode = XmlDoc.CreateElement(TagLocation);
            // Lets a reader tell whether the summary was produced on the local machine.
            this.AddAttribute(locationNode, AttIp, IPHelper.ToString(IPHelper.LocalHostIP));
            return locationNode;
        }

        /// <summary>
        /// Creates an Xml Element that denotes the time the list was last updated
        /// </summary>
        /// <returns>An Xml element representing the timestamp tag</returns>
        private XmlElement AddTimeStamp()
        {
            var timestampNode = XmlDoc.CreateElement(TagTimstamp);
            // Uses local time with a fixed month-first pattern, for example 03/07/2024 14:05:09;
            // the format does not depend on the current culture.
            this.AddAttribute(timestampNode, AttTime, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            return timestampNode;
        }

        /// <summary>
        /// Creates an Xml tag that represents all of the network points
        /// </summary>
        /// <returns>An Xml element containing all network containers.</returns>
        private XmlElement AddNetworks()
        {
            var elemNets = XmlDoc.CreateElement(TagAddressing);

            // The list is disposed once all networks are appended; AddNetwork runs inside the
            // using block, so it must not keep the list.
            using (var networks = this.MatrixDb.GetNetworkList())
            {
                networks.ForEach(network => elemNets.AppendChild(this.AddNetwork(network)));
            }
            return elemNets;
        }

        /// <summary>
        /// Create an element that represetns the networks and all its children
        /// </summary>
        /// <param name="network">The element the represents the network</param>
        /// <returns>An Xml Element that reprents a network</returns>
        private XmlElement AddNetwork(DbNetwork network)
        {
            var elemNetwork = XmlDoc.CreateElement(TagNetwork);

            // A failure in one network marks only that element with the Error attribute; the
            // remaining networks are still exported.
            try
            {
                AddAttribute(elemNetwork, AttNumber, network.NetworkNum.ToString());
                AddAttribute(elemNetwork, AttDescription, network.Description);
                AddAttribute(elemNetwork, AttApptype, network.NetworkType.ToString());
                elemNetwork.AppendChild(this.AddGateways(network.NetworkNum));
                elemNetwork.AppendChild(this.AddNodes(network.NetworkNum));
            } catch (Exception e)
            {
                LoggerProvider.Current.Log(e);
                // Attributes and children added before the failure stay on the element, so a
                // partly filled network can carry an Error attribute.
                this.AddAttribute(elemNetwork, AttError, AttErrorMsg);
            }

            return elemNetwork;
        }

        /// <summary>
        /// Add all the Gateways in the networkNumber specified to the Xml Document
        /// </summary>
        /// <param name="networkKey">The network that all the Gateways will come from</param>
        /// <returns>An Xml element containing all gateways.</returns>
        private XmlElement AddGateways(int networkKey)
        {
            var elemGws = XmlDoc.CreateElement(TagGateways);

            try
            {
                // An empty gateway list yields an empty Gateways element rather than no element.
                using (var gws = this.MatrixDb.GetGatewayList(networkKey))
                {
                    gws.ForEach(gw =>
                    {
                        var gwelem = this.XmlDoc.CreateElement(TagGateway);
                        this.AddAttribute(gwelem, AttIp, gw.IPAddress);
                        elemGws.AppendChild(gwelem);
                    });
                }
            }
            catch(Exception e)
            {
                LoggerProvider.Current.Log(e);
                // Gateways appended before the failure are kept, and the Error attribute is added
                // alongside them.
                this.AddAttribute(elemGws, AttError, AttErrorMsg);
            }
            return elemGws;
        }

        /// <summary>
        /// Add all the Nodes in the network specified to the Xml Document
        /// </summary>
        /// <param name="networkKey">The network that all the Nodes will come from</param>
        /// <returns>An Xml element containing all nodes.</returns>
        private XmlElement AddNodes(int networkKey)
        {
            var elemNodes = XmlDoc.CreateElement(TagNodes);

            try
            {
                using (var nodes = MatrixDb.GetNodeList(networkKey))
                {
                    nodes.ForEach(node =>
                    {
                        // The device element returned here is reused as the Node element, so the
                        // node attributes are added after its Device children are built.
                        XmlElement elemNode = AddPointsForNode(node.NetworkNum, node.Address);
                        // The node address is stored in the Name attribute, not in a separate
                        // address attribute.
                        this.AddAttribute(elemNode, AttName, node.Address);
                        this.AddAttribute(elemNode, AttNodetype, node.NodeType.ToString());
                        this.AddAttribute(elemNode, AttDescription, node.Description);
                        elemNodes.AppendChild(elemNode);
                    }
                    );
                }
            }
            catch (Exception e)
            {
                LoggerProvider.Current.Log(e);
                // One failing node stops the loop, so later nodes in the same network are left out
                // while earlier ones stay.
                this.AddAttribute(elemNodes, AttError, AttErrorMsg);
            }

            return elemNodes;
        }

        /// <summary>
        /// Add all the devices that reside under a node to the xml file
        /// </summary>
        /// <param name="networkKey">The network the node belongs to</param>
        /// <param name="nodeAddress">The address of the node</param>
        /// <returns>An Xml element containing all devices of the node.</returns>
        private XmlElement AddPointsForNode(int networkKey, string nodeAddress)
        {
            var elemNode = this.XmlDoc.CreateElement(TagNode);

            try
            {
                using (var points = this.MatrixDb.GetDeviceListByLocation(networkKey, nodeAddress))
                {
                    points.ForEach(point =>
                    {
                        XmlElement devicetag = XmlDoc.CreateElement(TagDevice);
                        AddAttribute(devicetag, AttKey, point.DeviceKey.ToString());
                        AddAttribute(devicetag, AttPointaddress, point.Address);
                        AddAttribute(devicetag, AttDescription, point.Description);
                        AddAttribute(devicetag, AttAutonavigate, point.AutoNavigate.ToString());
                        AddAttribute(devicetag, AttDevicetype, point.DeviceType.ToString());

                        elemNode.AppendChild(devicetag);
                    });
                }
            }
            catch (Exception e)
            {
                LoggerProvider.Current.Log(e);
                // A failing device lookup still returns a Node element, which the caller then
                // fills with the node attributes.
                this.AddAttribute(elemNode, AttError, AttErrorMsg);
            }
            return elemNode;
        }

        /// <summary>
        /// Add the display tag to the Xml File
        /// </summary>
        /// <returns>An XmlElement representing the Display section of the file</returns>
        private XmlElement AddDisplay()
        {
            XmlElement display = XmlDoc.CreateElement(TagDisplay);
            // Display holds only the status classes; other display data would need another child
            // here.
            display.AppendChild(GetStatusClasses());
            return display;
        }

        /// <summary>
        /// Add the Statuses and their attributes to the Display tag
        /// </summary>
        /// <returns>An Xml element containing all of the StatusClass tags.</returns>
        private XmlElement GetStatusClasses()
        {
            XmlElement elemStatuses = XmlDoc.CreateElement(TagStatusclasses);

            try
            {
                using (var statusList = MatrixDb.GetStatusClassList())
                {
                    statusList.ForEach(status =>
                    {
                        //Create an element for the status tag
                        XmlElement elem = XmlDoc.CreateElement(TagStatusclass);
                        AddAttribute(elem, AttClass, status.StatusClassNum.ToString());
                        AddAttribute(elem, AttDescription, status.Description);
                        // Writes the resource id number, not a translated text.
                        AddAttribute(elem, AttNumdescription, status.ResId.ToString());
                        AddAttribute(elem, AttIconcolor, status.Color.ToString());
                        AddAttribute(elem, AttWavefile, status.SoundFile);
                        elemStatuses.AppendChild(elem);
                    });
                }
            }
            catch (Exception e)
            {
                LoggerProvider.Current.Log(e);
                // Status classes written before the failure remain next to the Error attribute.
                this.AddAttribute(elemStatuses, AttError, AttErrorMsg);
            }
            return elemStatuses;

        }

        /// <summary>
        /// Add an attibute to an existing XMLElement
        /// </summary>
        /// <param name="xmlElement">The existing XMLElement</param>
        /// <param name="attrib">The attribute name to add</param>
        /// <param name="value">The attribute value to add</param>
        private void AddAttribute(XmlElement xmlElement, string attrib, string value)
        {
            // A null value is stored as an empty attribute rather than omitting the attribute, so
            // every listed attribute is always present.
            XmlAttribute attr = XmlDoc.CreateAttribute(attrib);
            attr.Value = value;
            xmlElement.Attributes.Append(attr);
        }
    }
}

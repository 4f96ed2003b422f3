/*
 * Builds a Matrix database with one network, one gateway, one node and one device, converts it to
 * XML with MatrixDatabaseToXmlConverter, and checks the XML's top-level sections and the
 * attributes each record becomes. The constructor points MatrixApplication's static root at a
 * fresh temporary folder, and Dispose deletes it, so tests in the shared collection do not see
 * each other's files.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.ConfigurationTool;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // The converter reads the system mode from the configuration system under MatrixApplication's root.
    [Collection("MatrixApplication")]
    public sealed class MatrixDatabaseToXmlConverterTests : IDisposable
    {
        /// <summary>
        /// The GUID in the folder name keeps each instance's root apart, since xUnit creates a new
        /// test class instance for each test.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "MatrixDatabaseToXmlTests-" + Guid.NewGuid());

        public MatrixDatabaseToXmlConverterTests()
        {
            Directory.CreateDirectory(root);
            MatrixApplication.RootPath = root;
        }

        public void Dispose()
        {
            // The recursive delete removes the database and the XML file, both written beneath the
            // root.
            Directory.Delete(root, true);
        }

        [Fact]
        public void TheSystemIsSavedAsXml()
        {
            var dbFile = Path.Combine(root, "Matrix.mdb");
            var xmlFile = Path.Combine(root, "Matrix.xml");
            MatrixDb.Create(dbFile);
            using (var db = new MatrixDb(dbFile))
            {
                var network = new DbNetwork();
                var gateway = new DbGateway();
                var node = new DbNode();
                var device = new DbDevice();
                // Each New call fills its ref argument with the stored record, which is how
                // network.NetworkNum and, later, device.DeviceKey are known to the following lines
                // and assertions.
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
                db.NewGateway(ref gateway, network.NetworkNum, "10.0.0.2");
                db.NewNode(ref node, network.NetworkNum, "N1", "Panel 1", 3);
                db.NewDevice(ref device, network.NetworkNum, "N1", "L1D1", "Lobby", 7, 1, "");

                // CreateDatabase reads from the open database, so it runs inside the using block
                // before db is disposed.
                new MatrixDatabaseToXmlConverter(xmlFile, db, new MatrixFileSystem()).CreateDatabase();

                var xml = new XmlDocument();
                xml.Load(xmlFile);
                // The order of the root's children is checked as well as their names.
                Assert.Equal(new[] { "SystemMode", "Location", "TimeStamp", "Addressing", "Display" },
                    xml.DocumentElement.ChildNodes.Cast<XmlNode>().Select(child => child.Name));
                var networks = xml.SelectNodes("/Matrix/Addressing/Network").Cast<XmlElement>().ToList();
                // Two networks come out although only North was created: one described as Site
                // comes first, so North is networks[1].
                Assert.Equal(new[] { "Site", "North" }, networks.Select(element => element.GetAttribute("Description")));
                var north = networks[1];
                Assert.Equal(network.NetworkNum.ToString(), north.GetAttribute("Number"));
                Assert.Equal("14", north.GetAttribute("AppType"));
                Assert.Equal("10.0.0.2", north.SelectSingleNode("Gateways/Gateway/@IP").Value);
                var panel = (XmlElement)north.SelectSingleNode("Nodes/Node");
                // GetAttribute, passed as a method group, maps each attribute name to its value in
                // the same order as the expected array.
                Assert.Equal(new[] { "N1", "3", "Panel 1" }, new[] { "Name", "NodeType", "Description" }.Select(panel.GetAttribute));
                var point = (XmlElement)panel.SelectSingleNode("Device");
                Assert.Equal(new[] { device.DeviceKey.ToString(), "L1D1", "Lobby", "1", "7" },
                    new[] { "Key", "Point", "Description", "AutoNavigate", "DeviceType" }.Select(point.GetAttribute));
                // No attribute named Error may appear anywhere in the document.
                Assert.Equal(0, xml.SelectNodes("//@Error").Count);
            }
        }
    }
}

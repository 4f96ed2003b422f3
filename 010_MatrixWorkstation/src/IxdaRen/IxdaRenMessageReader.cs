/*
 * Parses binary replies into tree items and property pages. Both parsers share a 13-byte header:
 * an 8-character ASCII id, a two-byte packet number, a two-byte total packet count, and a row
 * count in the low seven bits of byte 12. Rows follow back to back, and each ends with a UTF-16
 * big-endian string terminated by the code unit 10. GetVariableLengthString reads that string and
 * reports where the next row begins, and GetInt reads the multi-byte integers big-endian.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenMessageReader
    {
        /// <summary>
        /// Eight characters, the same width as the header id field, so a parsed id can be compared
        /// to it directly; rows under this id become top-level items.
        /// </summary>
        internal const string RootDeviceId = " NOTHING";

        private const int HeaderLength = 13;

        public IxdaRenMessageData<IEnumerable<IxdaRenTreeItem>> ReadTreeItems(byte[] data, string node)
        {
            List<IxdaRenTreeItem> treeItems = new List<IxdaRenTreeItem>();

            // Too short for a header, so an empty list is returned with packet counts 0 and 0,
            // which the transport treats as the final packet.
            if (data == null || data.Length < HeaderLength)
            {
                return new IxdaRenMessageData<IEnumerable<IxdaRenTreeItem>>(treeItems, 0, 0);
            }

            string parentId = Encoding.ASCII.GetString(data, 0, 8);
            int packetNumber = GetInt(data, 8, 2);
            int totalPackets = GetInt(data, 10, 2);

            // Masking keeps only the low seven bits, so at most 127 rows are read.
            int numberOfRows = data[12] & 127;
            int index = HeaderLength;

            // Each tree row has 13 fixed bytes before its text: one flags byte, a four-byte
            // command value and an 8-character device id. The loop stops early once those bytes no
            // longer fit.
            for (int j = 0; j < numberOfRows && index + 13 <= data.Length; j++)
            {
                // Flag bit 1 marks an item with properties and bit 0 an item with a sub-tree.
                IxdaRenTreeItem treeItem = new IxdaRenTreeItem
                {
                    HasProperties = (data[index] & 2) == 2,
                    HasSubTree = (data[index] & 1) == 1,
                    DeviceId = Encoding.ASCII.GetString(data, index + 5, 8),
                    Text = GetVariableLengthString(data, index + 13, out int nextIndex),
                    Commands = GetInt(data, index + 1, 4),
                };

                // Items under the root get no parent and have their text wrapped with the node, so
                // node N1 and text Panel give N1 (Panel); every other item records the header id
                // as its Parent.
                if (parentId != RootDeviceId)
                {
                    treeItem.Parent = parentId;
                }
                else
                {
                    // Make sure device names include node
                    // Need to do here to ensure treeItems inside lists are updated
                    treeItem.Text = string.Concat(node, " (", treeItem.Text, ")");
                }

                treeItems.Add(treeItem);

                // nextIndex points past the terminator, or at the end of the data if none was
                // found, which ends the loop.
                index = nextIndex;
            }

            return new IxdaRenMessageData<IEnumerable<IxdaRenTreeItem>>(treeItems, totalPackets, packetNumber);
        }

        public IxdaRenMessageData<IxdaRenPropertyPage> ReadPropertyPage(byte[] data)
        {
            if (data == null || data.Length < HeaderLength)
            {
                return new IxdaRenMessageData<IxdaRenPropertyPage>(new IxdaRenPropertyPage(string.Empty, true), 0, 0);
            }

            string deviceId = Encoding.ASCII.GetString(data, 0, 8);
            int packetNumber = GetInt(data, 8, 2);
            int totalPackets = GetInt(data, 10, 2);

            int numberOfRows = data[12] & 127;

            // Only packet 1 starts a fresh page; later packets are flagged to be appended to it.
            bool appendPage = !(packetNumber == 1);
            IxdaRenPropertyPage propertyPage = new IxdaRenPropertyPage(deviceId, appendPage);

            int index = HeaderLength;

            // Property rows have one flags byte and then the string: bit 3 marks a header row and
            // bit 2 an editable value.
            for (int j = 0; j < numberOfRows && index < data.Length; j++)
            {
                string row = GetVariableLengthString(data, index + 1, out int nextIndex);

                bool isHeader = (data[index] & 8) == 8;
                bool isEditable = (data[index] & 4) == 4;

                if (isHeader)
                {
                    propertyPage.Add(new IxdaRenProperty(row));
                }
                else
                {
                    // Name and value are separated by a tab. With no tab the value is empty, and
                    // with several tabs only the first two parts are kept.
                    string[] tabSplit = row.Split('\t');
                    propertyPage.Add(new IxdaRenProperty(tabSplit[0], tabSplit.Length > 1 ? tabSplit[1] : string.Empty, isEditable));
                }

                index = nextIndex;
            }

            return new IxdaRenMessageData<IxdaRenPropertyPage>(propertyPage, totalPackets, packetNumber);
        }

        /// <summary>
        /// Big-endian: bytes 0x01 0x2C with len 2 give 1 * 256 + 44 = 300.
        /// </summary>
        private static int GetInt(byte[] data, int start, int len)
        {
            int value = 0;

            for (int i = 0; i < len; i++)
            {
                int shift = 8 * (len - i - 1);
                value += data[start + i] << shift;
            }

            return value;
        }

        private static string GetVariableLengthString(byte[] data, int start, out int nextIndex)
        {
            nextIndex = -1;

            // Steps through two-byte code units from start; the i + 1 < Length test ensures both
            // bytes of the unit exist.
            for (int i = start; i + 1 < data.Length; i += 2)
            {
                if (GetInt(data, i, 2) == 10)
                {
                    // Next index after CR is start of next string
                    nextIndex = i + 2;
                    break;
                }
            }

            if (nextIndex < 0)
            {
                // No CR: the string runs to the end of the data
                nextIndex = data.Length;
                int remaining = Math.Max(0, data.Length - start);
                // Math.Min and the even-length trim keep the read inside the array when start is
                // past the end or an odd byte is left over.
                return Encoding.BigEndianUnicode.GetString(data, Math.Min(start, data.Length), remaining - (remaining % 2));
            }

            // The length excludes the two-byte terminator: start 26 with the terminator at 30
            // gives nextIndex 32 and length 4, which is two characters.
            int length = nextIndex - start - 2;

            return Encoding.BigEndianUnicode.GetString(data, start, length);
        }
    }
}

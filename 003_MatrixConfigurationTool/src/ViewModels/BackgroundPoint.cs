using Honeywell.Ldc.Ui;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A device found on a screen's background drawing: the match that the extraction gave, and
    /// the node and point address read from its text.
    /// </summary>
    internal sealed class BackgroundPoint
    {
        public BackgroundPoint(ExtractMatch extractedObject, string nodeAddress, string pointAddress)
        {
            ExtractedObject = extractedObject;
            NodeAddress = nodeAddress;
            PointAddress = pointAddress;
        }

        public ExtractMatch ExtractedObject { get; }

        public string NodeAddress { get; }

        public string PointAddress { get; }
    }
}

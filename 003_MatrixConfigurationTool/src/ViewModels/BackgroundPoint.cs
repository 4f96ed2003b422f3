using System.Collections.Generic;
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

        /// <summary>
        /// The texts that read as a device address, by the kind of match: a loop device or module
        /// (L1D5, L1M5), alone or after its node address and a dot (001.L1D5).
        /// </summary>
        public static IReadOnlyDictionary<MatchedExpression, string> Expressions { get; } = new Dictionary<MatchedExpression, string>
        {
            [MatchedExpression.LoopDevice] = @"^L\d+D\d+$",
            [MatchedExpression.LoopModule] = @"^L\d+M\d+$",
            [MatchedExpression.NodeLoopDevice] = @"^N?\d+\.L\d+D\d+$",
            [MatchedExpression.NodeLoopModule] = @"^N?\d+\.L\d+M\d+$",
        };

        /// <summary>
        /// Reads the addresses from a match of the Expressions; with no node address in the text,
        /// the node is null (any node).
        /// </summary>
        public static BackgroundPoint FromMatch(ExtractMatch match)
        {
            var parts = match.MatchText.Split('.');
            return parts.Length == 2 ? new BackgroundPoint(match, parts[0], parts[1]) : new BackgroundPoint(match, null, match.MatchText);
        }
    }
}

/*
 * Network choice for the start point lists. The parameterless form is a placeholder with network
 * number 0 and the none-list text as its description.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SCSTestNetworkViewModel
    {
        public SCSTestNetworkViewModel()
        {
            Description = MLStrings.NoneListItem;
        }

        public SCSTestNetworkViewModel(DbNetwork network)
        {
            NetworkNum = network.NetworkNum;
            Description = network.Description;
        }

        public int NetworkNum { get; }
        public string Description { get; }
    }
}

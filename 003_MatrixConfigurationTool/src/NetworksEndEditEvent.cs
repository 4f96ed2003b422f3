/*
 * Payload-free Prism event; publishing it notifies subscribers without arguments.
 */
using Prism.Events;

namespace Matrix.ConfigurationTool
{
    internal sealed class NetworksEndEditEvent : PubSubEvent
    {
    }
}

// Stand-in for Prism's IEventAggregator: the members that the suite calls.
namespace Prism.Events
{
    /// <summary>
    /// Hands out one instance of each event type, through which publishers and subscribers meet.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}

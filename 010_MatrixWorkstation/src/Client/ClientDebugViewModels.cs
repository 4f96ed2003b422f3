using System.Collections.Generic;

namespace Matrix.Workstation.Client
{
    /// <summary>
    /// One network of the client debugger: its number, its title ("3 - North") and its gateways.
    /// </summary>
    internal sealed class NetworkDebugViewModel
    {
        public NetworkDebugViewModel(int network, string title, IList<GatewayDebugViewModel> gateways)
        {
            Network = network;
            Title = title;
            Gateways = gateways;
        }

        public int Network { get; }

        public string Title { get; }

        public IList<GatewayDebugViewModel> Gateways { get; }
    }

    /// <summary>
    /// One gateway connection of the client debugger, as text.
    /// </summary>
    internal sealed class GatewayDebugViewModel
    {
        public GatewayDebugViewModel(string name, string networkType, string state, int connectionCount, string connectionTime, string disconnectTime)
        {
            Name = name;
            NetworkType = networkType;
            State = state;
            ConnectionCount = connectionCount;
            ConnectionTime = connectionTime;
            DisconnectTime = disconnectTime;
        }

        public string Name { get; }

        public string NetworkType { get; }

        public string State { get; }

        public int ConnectionCount { get; }

        public string ConnectionTime { get; }

        public string DisconnectTime { get; }
    }

    /// <summary>
    /// One pending transaction of the client debugger.
    /// </summary>
    internal sealed class TransactionDebugViewModel
    {
        public TransactionDebugViewModel(int network, string node, string description, int retriesRemaining)
        {
            Network = network;
            Node = node;
            Description = description;
            RetriesRemaining = retriesRemaining;
        }

        public int Network { get; }

        public string Node { get; }

        public string Description { get; }

        public int RetriesRemaining { get; }
    }

    /// <summary>
    /// One event of the client debugger, as text.
    /// </summary>
    internal sealed class EventDebugViewModel
    {
        public EventDebugViewModel(string address, string status, string state, string acknowledgeState)
        {
            Address = address;
            Status = status;
            State = state;
            AcknowledgeState = acknowledgeState;
        }

        public string Address { get; }

        public string Status { get; }

        public string State { get; }

        public string AcknowledgeState { get; }
    }
}

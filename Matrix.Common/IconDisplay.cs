namespace Matrix.Common
{
    /// <summary>How the network of a device icon is named in its label.</summary>
    public enum NetworkDisplay
    {
        None = 0,
        NetworkName = 1,
        Name = NetworkName
    }

    /// <summary>How the node of a device icon is named in its label.</summary>
    public enum NodeDisplay
    {
        NoName = 0,
        NodeNumber = 1,
        NodeDescription = 2,

        /// <summary>The names the Workstation's code gives NodeNumber and NodeDescription.</summary>
        Name = NodeNumber,
        Description = NodeDescription
    }

    /// <summary>How a device icon is named in its label.</summary>
    public enum DeviceDisplay
    {
        DeviceNumber = 0,
        DeviceDescription = 1,
        Alias = 2,

        /// <summary>Names the Workstation's code gives DeviceNumber and DeviceDescription (a label showing the description, else the address).</summary>
        Id = DeviceNumber,
        Description = DeviceDescription,
        Address = DeviceDescription
    }

    /// <summary>How the navigation areas of a floor plan are drawn: as delivered, or with the chosen border colour.</summary>
    public enum NavigationAreaDisplay
    {
        Default = 0,
        Custom = 1
    }
}

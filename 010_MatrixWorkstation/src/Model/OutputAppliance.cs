using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation
{
    /// <summary>
    /// An output appliance on the network, such as a sign controller (AnnunciatorLcd).
    /// </summary>
    public sealed class OutputAppliance
    {
        public OutputAppliance(DbOutputAppliance appliance)
        {
            Id = appliance.OutputKey;
            Name = appliance.Description;
            IPAddress = appliance.IPAddress;
            ApplicationType = (AppType)appliance.AType;
        }

        public int Id { get; }

        public string Name { get; }

        public string IPAddress { get; }

        public AppType ApplicationType { get; }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Workstation.Client
{
    /// <summary>
    /// The licence state of each gateway (LCH), as the gateways last reported it; raises
    /// LCHTroubleGeneratorEvent on each report.
    /// </summary>
    internal sealed class ClientGatewayLicenseInfo
    {
        public event Action LCHTroubleGeneratorEvent;

        public IReadOnlyList<GatewayLicenseInfo> LicenseInfos { get; private set; } = new GatewayLicenseInfo[0];

        /// <summary>
        /// Takes the gateways' latest report in place of the last one.
        /// </summary>
        public void Update(IEnumerable<GatewayLicenseInfo> licenseInfos)
        {
            LicenseInfos = licenseInfos.ToList();
            LCHTroubleGeneratorEvent?.Invoke();
        }
    }

    /// <summary>
    /// The licence state of one gateway: a new report is checked for trouble until a check finds
    /// none.
    /// </summary>
    internal sealed class GatewayLicenseInfo
    {
        public string IpAddress { get; set; }

        public bool OneTimeLicenseExist { get; set; }

        public bool PanelLicenseExist { get; set; }

        /// <summary>The nodes of the gateway's network in the database.</summary>
        public int DatabaseNodeCount { get; set; }

        /// <summary>The panels that the licence covers.</summary>
        public int PanelCount { get; set; }

        public int PanelLicenseExpiredCount { get; set; }

        public bool PanelLicenseCountIsValid => PanelCount >= DatabaseNodeCount;

        public bool ChekForTrouble { get; set; } = true;
    }
}

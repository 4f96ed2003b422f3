/*
 * Derives system-wide settings from the key permissions, the brand and the system mode read from
 * the matrix data file. Mode flags and the workstation limit are fixed at construction. The
 * NetLogic permission is computed once on first read, while the sign and NFN gateway permissions
 * and the host and IP values are re-evaluated on each read.
 */
using System;
using Matrix.Common;
using Matrix.Common.Interop;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation
{
	internal sealed class SystemConfiguration : ISystemConfiguration
	{
		private readonly Lazy<bool> _allowNetLogic;

		public SystemConfiguration(KeyPermissions keyPermissions, string matrixDataFile)
		{
			KeyPermissions = keyPermissions;
			// The lambda reads SystemMode only when first evaluated, and the constructor has
			// assigned SystemMode by then.
			_allowNetLogic = new Lazy<bool>(() => KeyPermissions.CanUseNetLogic && Brand.IsAppTypeAllowed(AppType.NetLogic) &&
				SystemModeInfo.IsAppTypeAllowed(SystemMode, AppType.NetLogic));

			SystemMode = SystemModeInfo.GetMode(matrixDataFile);
			var sysModeProp = SystemModeInfo.GetModeProperties(SystemMode);
			AckFollowsPanel = sysModeProp.AckFollowsPanel;
			IsDcc = sysModeProp.DCC;
			IsSingleNfn = sysModeProp.NFNDisplay;
			MaximumWorkstations = (int) SystemModeInfo.AllowedMaxWorkstations(SystemMode);

			// The local node key uses network 1 and the key of a workstation address built from
			// the current IP and LocalId, and that address object is disposed right after.
			using (var address = new MatrixApplicationAddress(AppType.Workstation, IpAddress, LocalId))
			{
				LocalNodeKey = Node.GetKey(1, address.Key);
			}
		}

		private KeyPermissions KeyPermissions { get; }
		public byte[] IpAddress => IPHelper.LocalHostIP;
		public string LocalHost => IPHelper.LocalHostName;
		public string LocalId => MatrixSystem.Instance.LocalSystemId;
		public int MaximumWorkstations { get; }
		public bool AllowNetLogic => _allowNetLogic.Value;
		public bool AllowSigns => Brand.IsAppTypeAllowed(AppType.Sign) && SystemModeInfo.IsAppTypeAllowed(SystemMode, AppType.Sign);
		public bool AllowNfnGateway => Brand.IsAppTypeAllowed(AppType.NfnGateway) && SystemModeInfo.IsAppTypeAllowed(SystemMode, AppType.NfnGateway);
		public SystemModeEnum SystemMode { get; }
		public bool AckFollowsPanel { get; }
		public bool IsDcc { get; }
		public bool IsSingleNfn { get; }
		public string LocalNodeKey { get; }
	}
}

/*
 * Sets up the signs feature only when the system configuration allows signs. In that case it
 * creates one SignService, registers the signs pane under the "Signs" key and adds the menu item,
 * and the pane and the menu item share one SignsViewPermission. Dispose does nothing when the
 * service was never created.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.Signs
{
	internal sealed class SignModule : IModule
	{
		public SignModule(ModularizationModule modularization,
						  UserModule user,
						  DataModule data,
						  HistoryModule history)
		{
			Modularization = modularization;
			User = user;
			Data = data;
			History = history;
		}

		private ModularizationModule Modularization { get; }
		private UserModule User { get; }
		private DataModule Data { get; }
		private HistoryModule History { get; }
		private SignService SignService { get; set; }

		void IModule.Initialize()
		{
			if (Data.SystemConfiguration.AllowSigns)
			{
				SignService = new SignService(Data.MatrixDataCache, Data.WorkstationData, User.UserLoginService, History.CommandLogger);

				var viewPermission = new SignsViewPermission(User.UserLoginService);
				// Lazy delays building the pane and its view model until Value is first read;
				// CanUlControl becomes the view model's system-level control flag.
				var signsPane = new Lazy<SignsPane>(() => new SignsPane(new SignsPaneViewModel(SignService, Modularization.DialogService, viewPermission, Data.KeyPermissions.CanUlControl)));

				Modularization.ContentPaneCatalog.Add("Signs", signsPane);
				Modularization.ViewModelLocator.Register(new SignMenuItem(Modularization.ModularView, viewPermission));
			}
		}

		public void Dispose()
			=> SignService?.Dispose();
	}
}

/*
 * Hands start-up to AppLoader.Run. When Run returns false, the command-line arguments after the
 * executable path are sent over MatrixProcessChannel instead. Start runs an AppExecution over
 * ModuleCatalogFactory and disposes it on Exit.
 */
using System;
using System.Linq;
using Matrix.Common.Interop;
using Matrix.Common.Ui;

namespace Matrix.Workstation
{
	public sealed partial class App : IAppStart
	{
		[STAThread]
		public static void Main()
		{
			var appType = LdcSharedKernel.AppType.CommandPanel.ToString();

			if (AppLoader.Run<App>(appType, "Workstation", 1955, "Styles/{0}") == false)
				MatrixProcessChannel.Send(appType, Environment.GetCommandLineArgs().Skip(1).ToArray());

			if (Current is App app)
				app.IsRunning = false;
		}

		public bool IsRunning { get; private set; } = true;

		void IAppStart.Start()
		{
			var execution = new AppExecution(new ModuleCatalogFactory());

			Exit += (s, e) => execution.Dispose();
			execution.Start();
		}
	}
}

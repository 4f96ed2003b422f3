/*
 * Menu entry gated by SignsViewPermission; executing it calls AddOrShow with "Signs", the key
 * SignModule registers the pane under.
 */
using Matrix.Common;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.Signs
{
	internal sealed class SignMenuItem : PermissionMenuItem
	{
		public SignMenuItem(ModularView modularView, SignsViewPermission viewPermission)
			: base("Signs".TranslateUi(10104), viewPermission)
		{
			ModularView = modularView;
		}

		private ModularView ModularView { get; }

		protected override void Execute() => ModularView.AddOrShow("Signs");
	}
}

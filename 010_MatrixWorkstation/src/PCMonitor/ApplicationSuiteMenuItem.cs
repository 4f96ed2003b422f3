/*
 * Menu item, labelled by translation key 5886, that starts every licensed startup application
 * through the injected application suite when executed.
 */
namespace Matrix.Workstation.PCMonitor
{
    using Matrix.Common;
    using Matrix.Workstation.ViewModels;
    using static Matrix.Common.TranslatorExtensions;

    internal sealed class ApplicationSuiteMenuItem : MenuItemViewModel
    {
        public ApplicationSuiteMenuItem(IApplicationSuite applicationSuite)
            : base(Translate("Launch Applications", 5886))
            => this.ApplicationSuite = applicationSuite;

        private IApplicationSuite ApplicationSuite { get; }

        protected override void Execute() => this.ApplicationSuite.Start();
    }
}

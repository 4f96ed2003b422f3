using System.Linq;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Common.Ui;
using Matrix.Workstation;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;
using Xunit;

namespace Matrix.Tests.Workstation
{
    // The main window's menu and the process channel (the windows themselves don't load under Mono).
    public sealed class MainWindowAndMenuTests
    {
        // The menu asks the locator for every item; the modules register some only in some modes (DccNodesMenuItem in
        // View mode, ...): what nothing registered is left out and every category loads.
        [Fact]
        public void TheMenuLoadsEveryCategoryLeavingOutWhatNoModuleRegistered()
        {
            var locator = new ViewModelLocator();
            var login = new Login();
            login.Set(SecurityOptionsEnum.None);
            var catalog = new ContentPaneCatalog();
            var reset = new ResetLayoutMenuItem(login, new DefaultLayoutFactory(new KeyPermissions(new HardwareKey()), catalog), new ModularView(catalog));
            locator.Register(reset);
            locator.Register(new MenuViewModel(locator));

            var menu = locator.Get<MenuViewModel>();
            menu.LoadCommand.Execute(null);

            Assert.Null(locator.Get<DccNodesMenuItem>());
            Assert.Equal(6, menu.Count);
            Assert.Same(reset, menu[1].Items.OfType<MenuItemViewModel>().Single());
            Assert.All(menu.Where(category => category != menu[1]), category => Assert.Empty(category.Items.OfType<MenuItemViewModel>()));
        }

        // A second start sends its command line on CommandPanel's name, the running Workstation listens on
        // Workstation's: the names meet, whichever name the one value gives, and the message reaches its handler.
        [Fact]
        public void ASecondStartsCommandLineReachesTheRunningWorkstationsHandler()
        {
            Assert.Equal(AppType.Workstation.ToString(), AppType.CommandPanel.ToString());

            var handler = new MatrixProcessChannelMessageHandler();
            var resets = 0;
            handler.Add("RESET_LAYOUT", () => resets++);
            handler.Receive(new[] { "RESET_LAYOUT" });
            Assert.Equal(1, resets);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Common.Ui.ViewModels;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Xunit;

namespace Matrix.Tests.Workstation
{
    // The main window's shell below its WPF parts (the window, dock manager and panes can't load under Mono):
    // the start's configuration-change check, the process channel's commands, the layout kept in Workstation.mdb,
    // the menu items, F2 and inactivity log-out and the pane permissions, over a test double of the login service.
    [Collection("MatrixApplication")]
    public sealed class ShellTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ShellTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fileSystem;
        private readonly Login login = new Login();

        public ShellTests()
        {
            Directory.CreateDirectory(root);
            MatrixApplication.RootPath = root;
            fileSystem = new MatrixFileSystem();
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        // The workstation's settings as DataModule opens them, on a Workstation.mdb brought up from the template.
        private WorkstationData Data()
        {
            if (!File.Exists(fileSystem.LiveData.WorkstationDbFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileSystem.Applications.WorkstationDbTemplateFile));
                WorkstationDB.Create(fileSystem.Applications.WorkstationDbTemplateFile);
                WorkstationDataInitializer.Run(fileSystem);
            }
            return new WorkstationData(new WsConfigFile(fileSystem.LiveData.WsConfigFile), new WorkstationDB(fileSystem.LiveData.WorkstationDbFile), null);
        }

        // DataModule runs the check at every start of the modules: the first records the system mode and mass notification
        // mode; a later one that finds either changed shows the log-off countdown (a WPF window, which stops the run under
        // Mono) and logs the PC off. A change into or out of test monitoring first drops both layouts, which LayoutManager
        // saves through WorkstationData into Workstation.mdb (read back here anew).
        [Fact]
        public void AConfigurationChangeLogsOffAndDropsTheLayoutsOnlyAroundTestMonitoring()
        {
            foreach (var name in new[] { "StartupSystemMode", "StartupMassNotificationMode" })
                typeof(ConfigurationChange).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var mode = SystemModeEnum.Auto;
            var configuration = new DataInitializationTests.Double<ISystemConfiguration>((n, a) => mode).Object;
            var matrixData = new MatrixData();
            var data = Data();
            data.MultiLayoutXml = "<multi/>";
            data.SingleLayoutXml = "<single/>";
            void Run() => ConfigurationChange.Run(configuration, matrixData, data, null);

            Run();
            Run();
            mode = SystemModeEnum.Test;
            Assert.ThrowsAny<Exception>(Run);
            mode = SystemModeEnum.Auto;
            matrixData.MassNotificationMode = (MassNotificationMode)1;
            Assert.ThrowsAny<Exception>(Run);
            Assert.Equal(new[] { "<multi/>", "<single/>" }, new[] { Data().MultiLayoutXml, Data().SingleLayoutXml });

            matrixData.MassNotificationMode = MassNotificationMode.None;
            mode = SystemModeEnum.TEST_MONITORING;
            Assert.ThrowsAny<Exception>(Run);
            Assert.Equal(new[] { "", "" }, new[] { Data().MultiLayoutXml, Data().SingleLayoutXml });
        }

        // A second start hands its arguments (the jump list's RESET_LAYOUT) to the running one, whose handler runs the
        // action added for the first (LayoutManager.Reset). The IPC transport can't run under Mono (its IPC channel is
        // not securable, and the code asks for security), so the arguments are given to the handler as the channel does.
        [Fact]
        public void TheProcessChannelsFirstArgumentRunsItsCommand()
        {
            var handler = new MatrixProcessChannelMessageHandler();
            var resets = 0;
            handler.Add(WorkstationJumpList.ResetLayout, () => resets++);

            handler.Receive(new[] { "reset_layout", "x" });
            handler.Receive(new string[0]);
            handler.Receive(new[] { "OTHER" });
            Assert.Equal(1, resets);
        }

        // The Reset layout item shows for system configurers only, as LayoutManager keeps layouts only for them; About
        // shows for everyone (its SplashDialog opens a WPF window). Exit (ExitMenuItem) is
        // not yet in the build. A permission's item follows its pane's CanOpen.
        [Fact]
        public void TheMenuItemsFollowTheUser()
        {
            login.Set(SecurityOptionsEnum.Monitor, DbUser.DefaultUserID);
            var reset = new ResetLayoutMenuItem(login, null, null);
            var about = new AboutMenuItem(null);
            var explorer = new SystemExplorerMenuItem(null, new SystemExplorerViewPermission(login));
            Assert.Equal(new[] { false, true, false }, new[] { reset.IsVisible, about.IsVisible, explorer.IsVisible });

            login.Set(SecurityOptionsEnum.ConfigureSystem);
            Assert.Equal(new[] { true, true, true }, new[] { reset.IsVisible, about.IsVisible, explorer.IsVisible });
        }

        // UserModule binds F2 to UserLogOutCommand in the key catalog that the window's view model holds; the window's
        // KeyUp runs each command bound to the key that can execute. Nobody logged in (the default user) is a no-op.
        [Fact]
        public void F2LogsOutAUserLoggedIn()
        {
            var catalog = new KeyCommandCatalog { new KeyCommand(Key.F2, new UserLogOutCommand(login)) };
            var window = new WorkstationWindowViewModel(login, catalog);
            void KeyUp(Key key) => window.KeyCommands.Where(c => c.Key == key && c.Command.CanExecute(null)).ToList().ForEach(c => c.Command.Execute(null));

            login.Set(SecurityOptionsEnum.Monitor, DbUser.DefaultUserID);
            KeyUp(Key.F2);
            login.Set(SecurityOptionsEnum.Monitor);
            KeyUp(Key.F3);
            Assert.Equal(0, login.LogOuts);
            KeyUp(Key.F2);
            Assert.Equal(1, login.LogOuts);
            Assert.Equal("Ann", window.UserName);
            window.CloseCommand.Execute(null);
        }

        // The inactivity timeout (minutes) starts an InactivityMonitor that logs the user out automatically; a change of
        // the timeout replaces it, and 0 turns it off. The monitor's last input is moved back past the timeout.
        [Fact]
        public void InactivityLogsOutUntilTheTimeoutIsTurnedOff()
        {
            var data = Data();
            data.InactiveTimeout = 1;
            using (var service = new UserActivityService(login, data))
            {
                var monitor = typeof(UserActivityService).GetProperty("InactivityMonitor", BindingFlags.NonPublic | BindingFlags.Instance);
                void Idle(object m) => typeof(InactivityMonitor).GetField("lastActivity", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(m, DateTime.Now.AddMinutes(-2).Ticks);
                var first = monitor.GetValue(service);
                Idle(first);
                Assert.True(SpinWait.SpinUntil(() => login.AutoLogOuts == 1, 5000));

                data.InactiveTimeout = 0;
                Idle(first);
                Thread.Sleep(2500);
                Assert.Equal(1, login.AutoLogOuts);
                Assert.IsNotType<InactivityMonitor>(monitor.GetValue(service));
            }
        }

        // ContentPaneViewPermissionBehavior gives a pane CanClose, CanView and the move/resize permission (a WPF behavior):
        // opening and viewing follow the user's rights, a system configurer may close any pane, and the changes are raised.
        [Fact]
        public void PanePermissionsFollowTheUser()
        {
            login.Set(SecurityOptionsEnum.None, DbUser.DefaultUserID);
            var events = new NewEventsViewPermission(login);
            var nfn = new NfnExplorerViewPermission(login);
            var layout = new LayoutMoveResizePermisson(login, false);
            var changes = 0;
            events.CanOpenChanged += (s, e) => changes++;
            layout.CanMoveResizeChanged += (s, e) => changes++;
            bool[] State() => new[] { events.CanOpen, events.CanClose, events.CanView, nfn.CanOpen, nfn.CanClose, nfn.CanView, layout.CanMoveResize };
            Assert.Equal(new[] { false, false, true, false, false, false, false }, State());

            login.Set(SecurityOptionsEnum.Monitor | SecurityOptionsEnum.Diagnostics);
            Assert.Equal(new[] { true, true, true, true, true, true, false }, State());
            login.Set(SecurityOptionsEnum.ConfigureSystem, 6);
            Assert.Equal(new[] { false, true, true, false, true, false, true }, State());
            Assert.Equal(3, changes);
        }
    }
}

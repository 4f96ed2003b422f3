/*
 * Entry point and startup and shutdown hooks for the configuration tool. Main passes the App type
 * to AppLoader.Run with a type name, a title and a style path pattern. Startup shuts the app down
 * with a message if display scaling is not the default, or if a workstation database template
 * exists with no one-time license and the key check fails. Otherwise it hooks session ending and
 * loads a catalog of modules, which the exit hook unloads before shutting down.
 */
using System;
using System.Windows;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Common.Ui;
using Matrix.Common.Ui.Views;
using Matrix.Common.SoftwareLicensing;
using Microsoft.Win32;
using Matrix.ConfigurationTool.Modularization.Menu;
using System.IO;
using MessageBox = Matrix.Common.Ui.Views.MessageBox;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    ///     Interaction logic for App.xaml
    /// </summary>
    public sealed partial class App
    {
        #region Fields and Properties
        /// <summary>
        /// Assigned only after both startup checks pass, so it stays null when startup shuts down
        /// early.
        /// </summary>
        private ModuleCatalog Modules { get; set; }
        #endregion

        #region Application Event Hooks

        [STAThread]
        public static void Main()
        {
            AppLoader.Run<App>((AppType.ConfigurationTool).ToString(),
                                "Configuration Tool",
                                6132,
                                "Styles/{0}");
        }

        /// <summary>
        /// Application startup event for the Layout application
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="e">event parameters</param>
        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            if (DpiScaling.IsDefault == false)
            {
                MessageBox.Show("Please adjust the display scaling DPI setting to normal size (100%).".Translate(10124),
                                "Configuration Tool".Translate(6132));
                Shutdown();
                return;
            }

            if (File.Exists(new MatrixFileSystem().Applications.WorkstationDbTemplateFile)
                && WorkstationLicenseInfo.IsOneTimeLicenseExist == false)
            {
                // Continues only when the brand is Default and the hardware is verified; Default
                // with unverified hardware, or any other brand, shows the license message.
                if ((KeyAccess.Brand == KeyEnumBrand.Default && WorkstationUlHardware.IsVerified == false)
                    || KeyAccess.Brand != KeyEnumBrand.Default)
                {
                    MessageBox.Show(MLStrings.LicenseRequired, "Configuration Tool".Translate(6132));
                    Shutdown();
                    return;
                }
            }

            // Ending the session runs the exit hook with null event args, which ApplicationExit
            // never reads.
            SystemEvents.SessionEnding += (s, e1) => ApplicationExit(s, null);

            // Prism: Create and initialize modules for Config
            this.Modules = new ModuleCatalog();
            Modules.AddModule<DataModule>()
                   .AddModule<ModularizationModule>()
                   .AddModule<UsersModule>()
                   .AddModule<ClientModule>()
                   .AddModule<DataInitializationModule>()
                   .AddModule<MenuModule>()
                   .AddModule<ConfigurationToolCoreModule>()
                   .Load();
        }

        /// <summary>
        /// Event to occur when the application exits
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="e">event parameters</param>
        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            // The null-conditional covers an exit after an early startup return, when no catalog
            // was built.
            Modules?.Unload();
            Shutdown();
        }

        #endregion
    }
}

/*
 * Starts the migration tool as a single instance. Main installs the global translator and logger,
 * sets the WPF language from the current culture, applies a theme chosen by the hardware brand and
 * runs the application. Any exception that escapes Run is logged and shown in a message box.
 * OnStartup opens the migration window with its view model and dialog service.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using Matrix.Common;
using Matrix.Common.Ui;
using Matrix.Common.Ui.Themes;
using Matrix.Common.Ui.Views;
using Application = System.Windows.Application;
using MessageBox = Matrix.Common.Ui.Views.MessageBox;

namespace Matrix.IncidentMonitorDataMigration
{
    internal sealed partial class App : Application
    {
        [STAThread]
        public static void Main()
        {
            // When another instance holds the lock, Main returns before the try, so CleanUp is not
            // called.
            if (!SingleInstance.Initialize("IncidentMonitorDataMigrator"))
                return;

            try
            {
                TranslatorProvider.Current = new Translator();
                LoggerProvider.Current = new NisAutoHandleLogger("IncidentMonitor 1.8-3.50 Data Migration");

                // Makes WPF elements format values with the current culture rather than the
                // default language.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

                App nisApp = new App();
                nisApp.InitializeComponent();
                ThemeLoader.Load(nisApp, new HardwareKey().Brand);

                // Only exceptions from Run are caught here; a failure in the setup above
                // propagates after CleanUp runs in the finally block.
                try
                {
                    nisApp.Run();
                }
                catch (Exception e)
                {
                    LoggerProvider.Current.Log(e);
                    MessageBox.Show("An unknown error has occurred.".Translate(3130), "IncidentMonitor 1.8-3.50 Data Migration");
                }
            }
            finally
            {
                SingleInstance.CleanUp();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var incidentMonitorMigrationWindow = new IncidentMonitorMigrationWindow(new IncidentMonitorMigrationWindowViewModel(new DialogService()));

            incidentMonitorMigrationWindow.Show();
        }
    }
}

using System;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using MessageBox = Matrix.Common.Ui.Views.MessageBox;

namespace Matrix.Common.Ui
{
    /// <summary>
    /// Starts a WPF program of the suite, one running copy per program.
    /// </summary>
    public static class AppLoader
    {
        /// <summary>
        /// Creates and runs the application T, and returns when it ends. False, and nothing run, when
        /// the program of that name already runs. The display name, translated by its number, is the
        /// caption of the message shown when the program fails. A style format such as "Styles/{0}"
        /// names the program's style dictionary, {0} being the brand's file.
        /// </summary>
        public static bool Run<T>(string name, string displayName, int number, string styleFormat) where T : Application, new()
        {
            if (!SingleInstance.Initialize(name))
                return false;

            try
            {
                var app = new T();
                // Each App has its own Main, so App.xaml is compiled as a page: its InitializeComponent
                // hooks the events and resources that App.xaml names.
                (app as IComponentConnector)?.InitializeComponent();
                if (styleFormat != null)
                    LoadStyles(app, string.Format(styleFormat, new HardwareKey().Brand + ".xaml"));

                // In place of a StartupUri, the program opens its own first window.
                if (app is IAppStart appStart)
                    app.Startup += (sender, e) => appStart.Start();

                try
                {
                    app.Run();
                }
                catch (AppStartException e)
                {
                    if (!string.IsNullOrEmpty(e.Message))
                        MessageBox.Show(e.Message, displayName.Translate(number));
                }
                catch (Exception e)
                {
                    LoggerProvider.Current.Log(e);
                    MessageBox.Show("An unknown error has occurred.".Translate(3130), displayName.Translate(number));
                }
            }
            finally
            {
                SingleInstance.CleanUp();
            }

            return true;
        }

        /// <summary>
        /// The source holds no style dictionaries: a program that has none by the name keeps WPF's
        /// own look.
        /// </summary>
        private static void LoadStyles(Application app, string path)
        {
            try
            {
                app.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(path, UriKind.Relative) });
            }
            catch (IOException ex)
            {
                LoggerProvider.Current.Log(ex.Message, false);
            }
        }
    }
}

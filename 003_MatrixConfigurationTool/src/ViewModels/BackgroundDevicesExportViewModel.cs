/*
 * Shows the background devices of one screen that were not found in the database, and writes them
 * to a CSV file picked through the dialog service. Export writes a title row, a translated
 * column-heading row, and one node/point address row per device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class BackgroundDevicesExportViewModel
    {
        #region Constructors

        public BackgroundDevicesExportViewModel(IFileDialog dialogService, IEnumerable<BackgroundPoint> missingDevices, string screenName)
        {
            this.DialogService = dialogService;
            this.MissingDevices = missingDevices;
            // Translated with resource 11002; the screen name is passed with the text, which
            // contains %1.
            this.Header = "These devices were found on %1's background but could not be found in the database:".Translate(11002, screenName);
            this.ExportCommand = new DelegateCommand(this.Export);
        }

        #endregion


        #region Properties

        private IFileDialog DialogService { get; }

        public string Header { get; }

        public ICommand ExportCommand { get; }

        public IEnumerable<BackgroundPoint> MissingDevices { get; }

        #endregion


        #region Methods

        private void Export()
        {
            var path = this.DialogService.GetCsvFilePath();

            // A null path means no file was chosen, and nothing is written.
            if (path != null)
            {
                try
                {
                    // The using block disposes the writer even if a row fails.
                    using (var writer = new CsvWriter(path))
                    {
                        writer.AddValue(this.Header).NewLine();
                        writer.AddValue("Node Address".Translate(6259))
                              .AddValue("Point Address".Translate(6260))
                              .NewLine();

                        this.MissingDevices.ForEach(
                            dev => writer.AddValue(dev.NodeAddress).AddValue(dev.PointAddress).NewLine()
                        );
                    }
                }
                catch (Exception ex)
                {
                    LoggerProvider.Current.Log(ex);
                }
            }
        }

        #endregion
    }
}

using System.Linq;
using System.Windows;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Migrates <see cref="DbDevice"/> points from one network node to another.
    /// </summary>
    internal sealed class DeviceMigrator
    {
        /// <summary>
        /// Creates a new instance of the <see cref="DeviceMigrator"/> class.
        /// </summary>
        /// <param name="matrixDb">The database for translating addresses, completing the move, and getting a device list.</param>
        /// <param name="progressDialog">The dialog to show progress.</param>
        /// <param name="translator">Provides address translation for each point as it moves.</param>
        public DeviceMigrator(IMatrixDB matrixDb, IProgressDialog progressDialog, IDeviceAddressTranslator translator)
        {
            this.MatrixDb = matrixDb;
            this.ProgressDialog = progressDialog;
            this.Translator = translator;
        }

        /// <summary>
        /// Gets the database used for address translation, complete device move, and get device list.
        /// </summary>
        private IMatrixDB MatrixDb { get; }

        /// <summary>
        /// Gets the dialog used to show progress.
        /// </summary>
        private IProgressDialog ProgressDialog { get; }

        /// <summary>
        /// Gets the translator for each point.
        /// </summary>
        private IDeviceAddressTranslator Translator { get; }

        /// <summary>
        /// Migrates the device list.
        /// </summary>
        /// <param name="sourceNetwork">The source network number.</param>
        /// <param name="sourceNode">The source node number.</param>
        /// <param name="destinationNetwork">The destination network number.</param>
        /// <param name="destinationNode">The destination node number.</param>
        /// <returns>Returns a list of devices that could not be migrated.</returns>
        public System.Collections.Generic.List<DbDevice> Migrate(int sourceNetwork, string sourceNode, int destinationNetwork, string destinationNode)
        {
            System.Collections.Generic.List<DbDevice> nonMigrateableDevices = new System.Collections.Generic.List<DbDevice>();
            this.ProgressDialog.ShowProgress(
                progressMonitor =>
                {
                    System.Collections.Generic.List<DbDevice> deviceList = null;
                    // The device list is read on the UI thread, while the loop itself runs inside
                    // the progress callback.
                    Application.Current.InvokeUi(() => deviceList = ((MatrixDBList<DbDevice>)this.MatrixDb.GetDeviceListByLocation(sourceNetwork, sourceNode)).ToList());
                    deviceList.ForEachWithProgress(
                        i =>
                        {
                            DbDevice device = i;
                            // An empty or null translation means the address has no equivalent on
                            // the destination, so the device is reported back instead of moved.
                            string newAddress = this.Translator.Translate(device.Address);
                            if (!string.IsNullOrEmpty(newAddress))
                            {
                                // MoveDeviceNode takes the device by ref, so the captured local
                                // copy is passed rather than the loop variable.
                                Application.Current.InvokeUi(() => this.MatrixDb.MoveDeviceNode(ref device, destinationNetwork, destinationNode, newAddress));
                            }
                            else
                            {
                                nonMigrateableDevices.Add(device);
                            }

                            // This pumps messages so the progress dialog keeps repainting during
                            // the loop.
                            System.Windows.Forms.Application.DoEvents();
                        },
                        progressMonitor.SetProgress);
                },
                title: "Migrating...".Translate(10659));

            return nonMigrateableDevices;
        }
    }
}

/*
 * Copies a legacy database's content into the current one by running merge steps in a fixed order
 * over two open databases. Each step reports its name and number through SetStep before it runs.
 * Steps that create records return conversions that map legacy records to new ones, and later
 * steps take these as input so they can re-key their own records. Any exception stops the run, is
 * logged, and turns into a false result.
 */
using Matrix.Common;
using System;
using System.Globalization;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// A class for merging legacy databases into the current database
    /// </summary>
    internal sealed class DatabaseMerger
    {
        /// <summary>
        /// Total shown in the status text. There are sixteen SetStep calls and the last one passes
        /// 16, so this must change whenever a step is added or removed.
        /// </summary>
        private const int MaxStep = 16;

        /// <summary>
        /// Runs the merge, returning true for success, and false for failure
        /// </summary>
        public bool Run(SystemDirectoryMerger fileSystem, IProgressReporter progress)
        {
            // An exception from opening either database or from any step is caught below. Steps
            // that already ran are not undone here.
            try
            {
                // Starts at 1 and is incremented after each SetStep call, so the first step shows
                // as "Step 1".
                var step = 1;

                // The using blocks dispose both databases when the merge ends, whether it finishes
                // or throws.
                using (var sourceDb =
                    new MatrixDb(fileSystem.GetSourceFilePath(SystemDirectory.MatrixDbFileName, s => s)))
                using (var destinationDb =
                    new MatrixDb(fileSystem.GetDestinationFilePath(SystemDirectory.MatrixDbFileName, s => s)))
                {
                    SetStep("Signs".Translate(10104), step++, progress);
                    new OutputApplicanceMerger(sourceDb, destinationDb, fileSystem, progress).Run();

                    SetStep("Default Icons".Translate(10875), step++, progress);
                    new DefaultDeviceIconMerger(sourceDb, destinationDb, fileSystem, progress).Run();

                    SetStep("DVC Inputs".Translate(10758), step++, progress);
                    new DvcInputsMerger(sourceDb, destinationDb, fileSystem, progress).Run();

                    SetStep("Chemicals".Translate(10759), step++, progress);
                    var chemicals = new ChemicalMerger(sourceDb, destinationDb, fileSystem, progress).Run();

                    SetStep("Screens".Translate(10757), step++, progress);
                    // ToList takes one snapshot of the screen conversions, because the link,
                    // property, device and icon steps all enumerate them.
                    var screens = new ScreenMerger(sourceDb, destinationDb, fileSystem, progress).Run().ToList();

                    // screen links are attached to a particular screen
                    new ScreenLinkMerger(sourceDb, destinationDb, fileSystem, progress).Run(screens);

                    SetStep("Screen Properties".Translate(6318), step++, progress);
                    var screenProperties = new ScreenPropertyMerger(sourceDb, destinationDb, fileSystem, progress).Run(screens);

                    SetStep("Networks".Translate(6005), step++, progress);
                    // Materialized because both the node step and the audio group step take the
                    // network conversions.
                    var networks = new NetworkMerger(sourceDb, destinationDb, fileSystem, progress).Run().ToList();

                    SetStep("Nodes".Translate(5164), step++, progress);
                    // Must run after networks, because nodes are re-keyed through the network
                    // conversions.
                    var nodes = new NodeMerger(sourceDb, destinationDb, fileSystem, progress, networks).Run();

                    SetStep("Devices".Translate(839), step++, progress);
                    // Needs both node and screen conversions, so it must come after both of those
                    // steps.
                    var devices = new DeviceMerger(sourceDb, destinationDb, fileSystem, progress, nodes, screens).Run();

                    SetStep("Linked Media".Translate(6279), step++, progress);
                    new DeviceLinkMerger(sourceDb, destinationDb, fileSystem, progress, devices).Run();

                    SetStep("Macros".Translate(1190), step++, progress);
                    var macros = new MacrosMerger(sourceDb, destinationDb, fileSystem, progress, devices).Run();

                    SetStep("Audio Groups".Translate(10760), step++, progress);
                    var audioGroups = new AudioGroupMerger(sourceDb, destinationDb, fileSystem, progress, networks, nodes, devices).Run();

                    SetStep("Monitoring Profiles".Translate(6101), step++, progress);
                    var monitoringProfiles = new MonitoringProfilesMerger(sourceDb, destinationDb, fileSystem, progress, nodes).Run();

                    SetStep("Control Profiles".Translate(5994), step++, progress);
                    var controlProfiles = new ControlProfileMerger(sourceDb, destinationDb, fileSystem, progress, nodes).Run();

                    SetStep("Users".Translate(10756), step++, progress);
                    // Users depend on the monitoring and control profile conversions created in
                    // the two steps just before.
                    new UsersMerger(sourceDb, destinationDb, fileSystem, progress, monitoringProfiles, controlProfiles).Run();

                    // Not incremented because this is the final step, so it shows as 16 of 16.
                    SetStep("Icons".Translate(6326), step, progress);
                    // Runs last because it needs conversions from six earlier steps.
                    new IconMerger(sourceDb, destinationDb, fileSystem, progress, devices, screens, screenProperties, chemicals, macros, audioGroups).Run();
                }
            }
            catch (Exception ex)
            {
                LoggerProvider.Current.Log(ex);
                return false;
            }

            // Reached only when every step finished without an exception.
            return true;
        }

        private static void SetStep(string mergeStepName, int step, IProgressReporter progressReporter)
        {
            // Builds two lines, for example "Step 5 of 16." and then "Importing Screens". The
            // numbers are formatted with the current culture.
            progressReporter.SetStatus("Step %1 of %2.".Translate(10750, step.ToString(CultureInfo.CurrentCulture), MaxStep.ToString(CultureInfo.CurrentCulture)) +
                                       Environment.NewLine + "Importing %1".Translate(10749, mergeStepName));
        }
    }
}

/*
 * Carries the outcome of a background device import: whether it was saved and which point view
 * models were imported.
 */
using System.Collections.Generic;

namespace Matrix.ConfigurationTool.ViewModels;

internal sealed class BackgroundDeviceImportResult
{
    public BackgroundDeviceImportResult(bool saved, IEnumerable<BackgroundPointViewModel> importedPoints)
    {
        this.Saved = saved;
        this.ImportedPoints = importedPoints;
    }

    public bool Saved { get; }

    public IEnumerable<BackgroundPointViewModel> ImportedPoints { get; }
}

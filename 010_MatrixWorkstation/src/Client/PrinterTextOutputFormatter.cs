namespace Matrix.Workstation.Client;

using System;
using Matrix.Common;

/// <summary>
/// The custom printer formatter header and footer.
/// </summary>
internal sealed class PrinterTextOutputFormatter : TextOutputFormatter
{
    /// <summary>
    /// The header is a line of asterisks that separates each printed event.
    /// </summary>
    protected override string Header => $"******************************{Environment.NewLine}";

    protected override string Footer => Environment.NewLine;
}

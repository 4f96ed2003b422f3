/// <summary>
/// Holds compile-time string constants giving an assembly name, product name and description.
/// </summary>
internal class AssemblyRef
{
    internal const string AssemblyName = "InfragisticsWPF4.DragDrop.v17.1";
	internal const string AssemblyProduct = "Infragistics Ultimate";
	internal const string AssemblyDescriptionBase = "DragDrop Library for WPF";

}

/*
 * Declares a factory that returns a docking ContentPane for a string key.
 */
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation
{
    internal interface IContentPaneFactory
    {
        ContentPane Create(string key);
    }
}

/*
 * Shows, loads, saves and closes docked content panes by key. Docking is handed to a
 * DockController, and new panes are created from the content pane catalog. Attach must be called
 * before any other member, because each of them uses the controller.
 */
using System;
using System.Windows;
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation.Views
{
  internal sealed class ModularView
  {
    public ModularView(ContentPaneCatalog contentPaneCatalog)
    {
      ContentPaneCatalog = contentPaneCatalog;
    }

    private ContentPaneCatalog ContentPaneCatalog { get; }

    private DockController DockController { get; set; }

    internal void Attach(DockController dockController)
    {
      DockController = dockController;
    }

    public void AddOrShow(string key)
    {
      // An existing pane for the key is reused. Only when there is none is one created from the
      // catalog and added, and an unknown key does nothing.
      var contentPane = DockController.GetContentPane(key);
      if (contentPane == null)
      {
        contentPane = ContentPaneCatalog.GetView(key);
        if (contentPane != null)
        {
          DockController.AddMainContent(contentPane, key);
        }
      }

      contentPane?.Show();
    }

    public void Load(DockLayout layout)
    {
      DockController.Load(layout);
    }

    public void Load(string layoutXml, Func<DockLayout> createDefaultLayout)
    {
      // Falls back to the default layout when the saved XML is blank or the controller reports
      // that it could not load it.
      if (string.IsNullOrWhiteSpace(layoutXml) || !DockController.Load(layoutXml, ContentPaneCatalog.GetView))
      {
        Load(createDefaultLayout());
      }
    }

    public string Serialize()
    {
      return DockController.SerializeLayout();
    }

    public bool Close(string key)
    {
      var view = DockController.GetContentPane(key);
      // Returns false for a missing or hidden pane, and returns true only after a Close command is
      // issued.
      if (view == null || view.Visibility != Visibility.Visible)
      {
        return false;
      }

      view.ExecuteCommand(ContentPaneCommands.Close);
      return true;
    }

    public void CloseLoadedPanes()
    {
      DockController.CloseLoadedPanes();
    }

    public void CloseFloatingPanes()
    {
      DockController.CloseFloatingPanes();
    }
  }
}

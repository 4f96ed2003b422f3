using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DockManager;
using Matrix.Common;

namespace Matrix.Workstation.Views
{
    internal sealed class DockController
    {
        public DockController(XamDockManager dockManager) { DockManager = dockManager; }

        private XamDockManager DockManager { get; }

        public void Load(DockLayout layout)
        {
            ClosePanes(DockManager.GetContentPanes());
            DockManager.Panes.Clear();
            (DockManager.Content as DocumentContentHost)?.Panes.Clear();

            (layout.Left.Concat(layout.Right).Concat(new[] { layout.Main })).ForEach(di => SetInitialLoadProperites(di.View, di.Id));

            var left = new SplitPane { SplitterOrientation = Orientation.Horizontal, Width = 350 };
            XamDockManager.SetInitialLocation(left, InitialPaneLocation.DockedLeft);
            left.Panes.AddRange(layout.Left.Select(di => di.View));
            DockManager.Panes.Add(left);

            var right = new SplitPane { SplitterOrientation = Orientation.Horizontal, Width = 185 };
            XamDockManager.SetInitialLocation(right, InitialPaneLocation.DockedRight);
            right.Panes.AddRange(layout.Right.Select(di => di.View));
            DockManager.Panes.Add(right);

            var tabGroup = new TabGroupPane();
            tabGroup.Items.Add(layout.Main.View);

            var mainSplit = new SplitPane();
            mainSplit.Panes.Add(tabGroup);

            (DockManager.Content as DocumentContentHost)?.Panes.Add(mainSplit);
        }
        public bool Load(string layoutXml, Func<string, FrameworkElement> getView)
        {
            ClosePanes(DockManager.GetContentPanes());
            DockManager.Panes.Clear();
            (DockManager.Content as DocumentContentHost)?.Panes.Clear();                        

            if (!string.IsNullOrEmpty(layoutXml))
            {
                DockManager.InitializePaneContent += HandleInitializePaneContent;

                try
                {
                    DockManager.LoadLayout(layoutXml);
                    return true;
                }
                catch (Exception e)
                {
                    LoggerProvider.Current.Log(e);
                    return false;
                }
                finally
                {
                    DockManager.InitializePaneContent -= HandleInitializePaneContent;
                }
            }

            return false;

            void HandleInitializePaneContent(object sender, Infragistics.Windows.DockManager.Events.InitializePaneContentEventArgs e)
            {
                if (e.NewPane != null)
                {
                    var contentPane = getView(e.NewPane.Name) as ContentPane;
                    if (contentPane != null)
                    {
                        SetViewName(contentPane, e.NewPane.Name);
                    }
                    e.NewPane = contentPane;
                }
            }
        }

        public string SerializeLayout()
        {
            return DockManager.SaveLayout();
        }

        public ContentPane GetContentPane(string id)
        {
            return DockManager.GetContentPanes().FirstOrDefault(cp => cp.Tag?.ToString() == id);
        }

        public void CloseLoadedPanes()
        {
            ClosePanes(DockManager.GetContentPanes().Where(p => p.IsLoaded));
        }

        public void CloseFloatingPanes()
        {
            var floatingPaneLocations = new Enum[] { PaneLocation.Floating, PaneLocation.FloatingOnly };                
            ClosePanes(DockManager.GetContentPanes().Where(cp => cp.PaneLocation.In(floatingPaneLocations)));            
        }

        public void AddMainContent(ContentPane view, string identity)
        {
            SetViewName(view, identity);

            var content = (DocumentContentHost)DockManager.Content;
            if (content.Panes.Count == 0)
            {
                var tabGroup = new TabGroupPane();
                tabGroup.Items.Add(view);
                var splitPane = new SplitPane();
                splitPane.Panes.Add(tabGroup);
                content.Panes.Add(splitPane);
            }
            else
            {
                AddMainContentRecursive(content.Panes, view);
            }
        }

        private static bool AddMainContentRecursive(IEnumerable<SplitPane> splitPanes, FrameworkElement content)
        {
            foreach (var splitPane in splitPanes)
            {
                var tabGroup = splitPane.Panes.GetFirstOfTypeOrDefault<TabGroupPane>();
                if (tabGroup != null)
                {
                    tabGroup.Items.Add(content);
                    tabGroup.SelectedItem = content;
                    return true;
                }
                if (splitPane.Panes.GetFirstOfTypeOrDefault<SplitPane>() == null)
                {
                    splitPane.Panes.Add(content);
                    return true;
                }
                if (AddMainContentRecursive(splitPane.Panes.Where(p => p is SplitPane).Cast<SplitPane>(), content))
                {
                    return true;
                }
            }
            return false;
        }

        private static void SetInitialLoadProperites(ContentPane view, string key)
        {
            view.Visibility = Visibility.Visible;
            view.Height = double.NaN;
            view.SetValue(SplitPane.RelativeSizeProperty, DependencyProperty.UnsetValue);

            SetViewName(view, key);
        }
        private static void SetViewName(ContentPane contentPane, string identity)
        {
            if (contentPane.SaveInLayout)
            {
                contentPane.Name = identity;
            }
            contentPane.Tag = identity;
        }

        private static void ClosePanes(IEnumerable<ContentPane> contentPanes)
        {
            contentPanes.ToList().ForEach(cp => cp.Close());
        }
    }

    internal sealed class DockLayout
    {
        public DockLayout(DockItem main, IEnumerable<DockItem> left, IEnumerable<DockItem> right) { Main = main; Left = left; Right = right; }

        public DockItem Main { get; }
        public IEnumerable<DockItem> Left { get; }
        public IEnumerable<DockItem> Right { get; }

        public sealed class DockItem
        {
            public DockItem(string id, ContentPane view) { Id = id; View = view; }
            public string Id { get; }
            public ContentPane View { get; }
        }
    }
}

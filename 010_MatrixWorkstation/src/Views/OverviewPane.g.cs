using System;
using System.Diagnostics;
using System.Windows;
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation.Views
{
    internal sealed class OverviewPane : ContentPane, System.Windows.Markup.IComponentConnector
    {
        private FloorplanOverviewControl OverviewControl;

        private bool _contentLoaded;

        internal OverviewPane(ViewPermission viewPermission)
        {
            DataContext = viewPermission;
            InitializeComponent();
        }

        public void SetFloorplanControl(FloorplanControl floorplanControl)
        {
            OverviewControl.SetFloorplanControl(floorplanControl);
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            var resourceLocater = new Uri("/Workstation;component/source/floorplan/overviewpane.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate _CreateDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                OverviewControl = (FloorplanOverviewControl)target;
                return;
            }
            _contentLoaded = true;
        }
    }
}

#pragma warning disable CS1591

namespace Matrix.Workstation.Views {
    
    
    /// <summary>
    /// WorkstationWindow
    /// </summary>
    public sealed class WorkstationWindow : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        
        private bool _canClose;
        
        #line 67 "..\..\..\..\Source\WorkstsationWindow\WorkstationWindow.xaml"
        internal Matrix.Workstation.Views.WorkstationWindow MainWindow;
        
        #line default
        #line hidden
        
        #line 75 "..\..\..\..\Source\WorkstsationWindow\WorkstationWindow.xaml"
        internal System.Windows.Controls.Grid LeftArea;
        
        #line default
        #line hidden
        
        #line 77 "..\..\..\..\Source\WorkstsationWindow\WorkstationWindow.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton MenuToggleButton;
        
        #line default
        #line hidden
        
        #line 88 "..\..\..\..\Source\WorkstsationWindow\WorkstationWindow.xaml"
        internal System.Windows.Controls.Primitives.Popup MenuPopup;
        
        #line default
        #line hidden
        
        #line 218 "..\..\..\..\Source\WorkstsationWindow\WorkstationWindow.xaml"
        internal Matrix.Workstation.Views.WorkstationDockManager DockManager;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        internal WorkstationWindow(Matrix.Workstation.ViewModels.WorkstationWindowViewModel viewModel) {
            InitializeComponent();
            DataContext = viewModel;
            this.ViewModel = viewModel;
            StateChanged += (sender, e) => WindowState = System.Windows.WindowState.Maximized;
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private Matrix.Workstation.ViewModels.WorkstationWindowViewModel ViewModel { get; }
        
        public bool CanClose {
            get {
                return this._canClose;
            }
            set {
                Prism.Mvvm.ObjectExtensions.SetField(ref this._canClose, value, () => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(CanClose))));
            }
        }
        
        public void ForceClose() {
            this.CanClose = true;
            this.Close();
        }
        
        private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            foreach (var keyCommand in ViewModel.KeyCommands) {
                if ((e.Key == keyCommand.Key) && keyCommand.Command.CanExecute(null)) {
                    keyCommand.Command.Execute(null);
                }
            }
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Workstation;component/source/workstsationwindow/workstationwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Source\WorkstsationWindow\WorkstationWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.MainWindow = ((Matrix.Workstation.Views.WorkstationWindow)(target));
            
            #line 68 "..\..\..\..\Source\WorkstsationWindow\WorkstationWindow.xaml"
            this.MainWindow.KeyUp += new System.Windows.Input.KeyEventHandler(this.OnKeyUp);
            
            #line default
            #line hidden
            return;
            case 2:
            this.LeftArea = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.MenuToggleButton = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 4:
            this.MenuPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 5:
            this.DockManager = ((Matrix.Workstation.Views.WorkstationDockManager)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

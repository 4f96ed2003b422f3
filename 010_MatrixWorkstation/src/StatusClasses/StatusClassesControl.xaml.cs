using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace Matrix.Workstation.StatusClasses
{
    /// <summary> A status classes control. </summary>
    public sealed partial class StatusClassesControl : UserControl
    {
        /// <summary> Initializes a new instance of the <see cref="StatusClassesControl" /> class. </summary>
        public StatusClassesControl()
        {
            InitializeComponent();
        }
    }
}

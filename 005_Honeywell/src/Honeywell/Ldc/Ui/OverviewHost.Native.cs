using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
namespace Honeywell.Ldc.Ui
{
    public partial class OverviewHost
    {
        #region HwndHost Implementation
        /// <summary>
        /// Creates the overview inside the host's parent window and links it to the draw host when
        /// one is already set.
        /// </summary>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            overview_ = new Overview();
            overview_.GotFocus += new EventHandler(OnGotFocus);
            overview_.Create(hwndParent.Handle, 0, 0, Math.Max(1, (int)ActualWidth), Math.Max(1, (int)ActualHeight));
            if(draw_host_ != null) SetOverviewParent();
            return new HandleRef(this, overview_.native_handle);
        }
        #endregion
    }
}

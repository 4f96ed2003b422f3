using System;
using System.Runtime.InteropServices;
namespace Honeywell.Ldc.Ui
{
    public unsafe partial class Overview
    {
        #region Methods
        /// <summary>
        /// Creates the overview window inside parent; a second call does nothing. A Parent set
        /// before this is attached here.
        /// </summary>
        public void Create(IntPtr parent, int left, int top, int width, int height)
        {
            if(overview_proxy_ != null) return;
            // The delegate stays referenced in its field while native code can call it.
            on_got_focus_ = new CallBack0(OnGotFocus);
            OverviewProxy* proxy = (OverviewProxy*)Platform.allocate(8u);
            Platform.construct(proxy, parent.ToPointer(), left, top, width, height, Marshal.GetFunctionPointerForDelegate(on_got_focus_));
            overview_proxy_ = proxy;
            AttachParent();
        }
        /// <summary>
        /// Points the overview at the parent's drawing area, or at none when Parent is null.
        /// </summary>
        private void AttachParent()
        {
            if(overview_proxy_ == null) return;
            Platform.attach(overview_proxy_, parent_ == null ? IntPtr.Zero : parent_.native_handle);
        }
        #endregion
        #region Properties
        /// <summary>
        /// The overview window handle, zero before Create.
        /// </summary>
        public IntPtr native_handle
        {
            get{ return overview_proxy_ == null ? IntPtr.Zero : new IntPtr(overview_proxy_->window);}
        }
        #endregion
    }
}

/*
 * Hosts a native overview object inside a WinForms control. The object is created in OnLoad from
 * the control's window handle, and its size is pushed to it again whenever the control is resized.
 * Explicit disposal calls DeleteObject to release it. In the designer, the object is created at
 * 1×1 and is never resized.
 */
using Draw;
using System;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace Honeywell.Ldc.Ui
{
    public unsafe partial class OverviewControlWinForms : UserControl
    {
        /// <summary>
        /// Stays null until OnLoad runs, and OnSizeChanged checks it before each resize.
        /// </summary>
        private OverviewBase* overview_ = null;
        private DrawControlWinForms draw_ = null;

        public OverviewControlWinForms()
        {

        }

        public DrawControlWinForms Draw
        {
            get
            {
                return draw_;
            }
        }

        protected override void OnLoad(EventArgs args)
        {
            // The designer gets a 1×1 object, not the control's real size.
            int cx = this.DesignMode ? 1 : this.Width;
            int cy = this.DesignMode ? 1 : this.Height;
            overview_ = NativeModule.NewObject(this.Handle.ToPointer(), 0, 0, cx, cy);

            base.OnLoad(args);
        }

        protected override void OnSizeChanged(EventArgs args)
        {
            // Resizes that happen before OnLoad, or in design mode, are skipped.
            if (!this.DesignMode && overview_ != null)
            {
                NativeModule.ResizeObject((global::Draw.Window*)overview_, 0, 0, this.Width, this.Height);
            }

            base.OnSizeChanged(args);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                // DeleteObject runs only on explicit disposal, and base.Dispose still runs in the
                // finally block even if it throws.
                if (disposing)
                {
                    DeleteObject();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}

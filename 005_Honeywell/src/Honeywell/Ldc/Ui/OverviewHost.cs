/*
 * An HwndHost that owns an Overview and links it to a DrawHost. Setting Draw stores the host and,
 * once an Overview exists, sets the overview's Parent from the draw host's native_handle. When WPF
 * destroys the hosted window, DestroyWindowCore disposes the Overview, which releases its native
 * proxy. OnGotFocus re-raises focus as AreaGotFocus with this host as sender, and
 * OverviewControlWpf subscribes to that event to take keyboard focus.
 */
using System;
using System.Windows.Interop;
using System.Windows;
namespace Honeywell.Ldc.Ui
{
    public partial class OverviewHost : HwndHost
    {
        #region Properties & fields
        private Overview overview_;
        private DrawHost draw_host_;
        #endregion
        #region Constructor/Destructor
        public OverviewHost()
        :base()
        {
            overview_ = null;
            draw_host_ = null;
        }
        #endregion
        #region Methods
        #region HwndHost Implementation
        private void CleanupImage()
        {
        }
        protected override void DestroyWindowCore(System.Runtime.InteropServices.HandleRef hwnd)
        {
            if(overview_ != null) overview_.Dispose();
            // Clearing the field after disposal means a later Draw assignment skips the disposed
            // Overview, because SetOverviewParent returns early.
            overview_ = null;
        }
        #endregion
        #endregion
        #region Properties
        /// <summary>
        /// Does nothing while overview_ is null; otherwise requires draw_host_ to be non-null,
        /// or this throws NullReferenceException.
        /// </summary>
        private void SetOverviewParent()
        {
            if (overview_ == null) return;
            overview_.Parent = draw_host_.native_handle;
        }
        public DrawHost Draw
        {
            get {return draw_host_;}
            set 
            {
                // The host is stored before SetOverviewParent reads it; assigning null while an
                // Overview exists throws from that call.
                draw_host_ = value;
                SetOverviewParent();
            }
        }
        #endregion
        #region EventManager
        public event EventHandler AreaGotFocus;
        #region IPrivateEventBinding
        /// <summary>Describe raise method</summary><param name="value0">Argument 1</param><param name="value1">Argument 2</param>
        protected void raise_AreaGotFocus(object value0, System.EventArgs value1)
        {
            EventHandler eh = AreaGotFocus;
            if (eh != null) eh(value0,value1);
        }
        #endregion
        /// <summary>Describes OnGotFocus</summary><param name="sender">Argument 1</param><param name="e">Argument 2</param>
        private void OnGotFocus(object sender, EventArgs e)
        {
            // Passes this host as sender, not the original sender of the focus notification.
            raise_AreaGotFocus(this, EventArgs.Empty);
        }
        #endregion
        #region Dispose members
        #region Dispose methods
        /// <summary>
        /// Releases all resources used by the OverviewHost.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing) 
            {
                // Dispose managed resources.
                try
                {
                    CleanupImage();
                }
                finally
                {
                    // The finally block makes HwndHost's own disposal run even if CleanupImage
                    // throws.
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path only the base class is disposed; the Overview is not
                // touched here.
                base.Dispose(false);
            }
        }
        #endregion
        #endregion
    }
}

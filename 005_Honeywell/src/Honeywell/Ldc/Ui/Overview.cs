/*
 * Wraps a native overview proxy, reached through a raw pointer, and exposes a managed Parent
 * property and a GotFocus event. The proxy is released only through Dispose(true), which calls
 * cleanup to destruct and free it. With no finalizer, an instance that is never disposed leaves
 * the proxy allocated. Setting Parent stores the value first and then calls AttachParent.
 */
using System;
namespace Honeywell.Ldc.Ui
{
    public unsafe partial class Overview : IDisposable
    {
        #region Interop section 
        #region Callback
        private delegate void CallBack0();
        #endregion
        #endregion
        #region Properties/Field
        /// <summary>
        /// Null until assigned; cleanup sets it back to null, so a second Dispose skips the native
        /// release instead of freeing the same memory twice.
        /// </summary>
        private OverviewProxy* overview_proxy_;
        private Draw parent_;
        private CallBack0 on_got_focus_;
        #endregion
        #region Constructor/Destructor
        public Overview()
        :base()
        {
            overview_proxy_ = null;
            parent_ = null;
        }
        #endregion
        #region Methods
        #region Interop section
        private void cleanup()
        {
            var proxy = overview_proxy_;
            if(proxy != null)
            {
                // Destruct runs before deallocate so the object's teardown happens while its
                // memory is still valid.
                Platform.destruct(proxy);
                Platform.deallocate((void*)proxy, 8u);
                overview_proxy_ = null;
            }
        }
        #endregion
        #endregion
        #region Properties
        public Draw Parent
        {
            get{ return parent_;}
            set{ parent_ = value; AttachParent(); }
        }
        #endregion
        #region EventManager
        public event EventHandler GotFocus;
        #region IPrivateEventBinding
        /// <summary>Describe raise method</summary><param name="value0">Argument 1</param><param name="value1">Argument 2</param>
        protected void raise_GotFocus(object value0, System.EventArgs value1)
        {
            // Copying the event to a local means a handler removed between the null check and the
            // call cannot cause a NullReferenceException.
            EventHandler eh = GotFocus;
            if (eh != null) eh(value0,value1);
        }
        #endregion
        /// <summary>Describes OnGotFocus</summary>
        private void OnGotFocus()
        {
            EventHandler eh;
            EventArgs arg = System.EventArgs.Empty;
            eh = this.GotFocus;
            if (eh != null) eh(this, arg);
        }
        #endregion
        #region Dispose members
        #region Dispose methods
        /// <summary>
        /// Releases all resources used by the Overview.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            // Only the explicit Dispose path reaches cleanup; Dispose(false) releases nothing.
            if(isDisposing)
            {
                cleanup();
            }
        }
        /// <summary>
        /// Releases all resources used by the Overview.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion
    }
}

/*
 * A WPF Border that embeds an OverviewHost as its only child and makes itself keyboard-focusable.
 * When the host raises AreaGotFocus, the control moves keyboard focus onto itself. Assigning Draw
 * passes the draw control's Host on to the overview host. Dispose detaches the host and then
 * disposes it.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
namespace Honeywell.Ldc.Ui
{
    #region OverviewControlWpf class
    public class OverviewControlWpf : Border, IDisposable
    {
        #region Properties & fields
        #region Properties
        private OverviewHost overview_host_;
        private DrawControlWpf draw_;
        #endregion
        #endregion
        #region Constructor/Destructor
        public OverviewControlWpf()
            :base()
        {
            draw_ = null;
            // Keyboard.Focus in OnAreaGotFocus only succeeds on a focusable element, so the
            // control must stay focusable.
            this.Focusable = true;
            overview_host_ = new OverviewHost();
            this.Child = overview_host_;
            overview_host_.AreaGotFocus += new EventHandler(OnAreaGotFocus);
        }
        #endregion
        #region Methods
        #region Cleanup
        private void CleanupImage()
        {
            // Clearing Child first removes the host from the visual tree before it is disposed.
            Child = null;
            if(overview_host_ != null) overview_host_.Dispose();
            draw_ = null;
        }
        #endregion
        #endregion
        #region Properties
        public OverviewHost Host
        {
            get{ return overview_host_;}
        }
        public DrawControlWpf Draw
        {
            get {return draw_;}
            set
            {
                draw_ = value;
                // value is dereferenced here, so assigning null throws a NullReferenceException
                // after draw_ has already been set to null.
                overview_host_.Draw = value.Host;
            }
        }
        #endregion
        #region EventManager
        private void OnAreaGotFocus(object sender, EventArgs e)
        {
            Keyboard.Focus(this);
        }
        #endregion
        #region Dispose members
        #region Dispose methods
        /// <summary>
        /// Releases all resources used by the OverviewControlWpf.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing) 
            {
                // Dispose managed resources.
                CleanupImage();
            }
        }
        /// <summary>
        /// Releases all resources used by the OverviewControlWpf.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion
    }
    #endregion
}

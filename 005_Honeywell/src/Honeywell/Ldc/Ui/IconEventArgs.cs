/*
 * Hands an icon to event handlers as an Icon, so they can read and change it, and adds a Cancel
 * flag they can set.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Draw;

namespace Honeywell.Ldc.Ui
{
    public class IconEventArgs : Icon
    {
        public IconEventArgs(IntPtr value) : base(value)
        {
        }

        public bool Cancel
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return cancel_;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                cancel_ = value;
            }
        }

        /// <summary>
        /// Cancel is stored only in this managed object and nothing here passes it to native code.
        /// It has an effect only where the code raising the event reads it after the handlers
        /// return.
        /// </summary>
        private bool cancel_;
    }
}

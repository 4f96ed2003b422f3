/*
 * Exposes a native key event record to managed handlers by reading its fields through a pointer on
 * every access. Nothing is copied, so the record must stay valid while the args are used. Key and
 * State come out as raw ints, and the Shift, Ctrl and Alt checks are delegated to
 * AreaKeyEventImpl.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Draw;

namespace Honeywell.Ldc.Ui
{
    public class KeyEventArgs
    {
        public unsafe KeyEventArgs(IntPtr value)
        {
            // A null or stale pointer is not detected here; any property read dereferences it.
            data_ = (global::Draw.AreaKeyEventData*)value.ToPointer();
        }

        public unsafe int Key
        {
            get
            {
                // The native value is cast to int with no range check or key mapping.
                return (int)(*data_).Key;
            }
        }

        public unsafe int State
        {
            get
            {
                return (int)(*data_).State;
            }
        }

        public unsafe bool IsShift
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return AreaKeyEventImpl.IsShift(data_);
            }
        }

        public unsafe bool IsCtrl
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return AreaKeyEventImpl.IsCtrl(data_);
            }
        }

        public unsafe bool IsAlt
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return AreaKeyEventImpl.IsAlt(data_);
            }
        }

        private unsafe global::Draw.AreaKeyEventData* data_;
    }
}

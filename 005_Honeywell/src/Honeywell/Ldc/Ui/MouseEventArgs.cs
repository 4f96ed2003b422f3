/*
 * Exposes a native mouse event record to managed handlers. It covers the pointer position, the id
 * and edges of the icon under the pointer, and whether icons lie inside a free shape. Every
 * property reads the record through the stored pointer at call time, so the record must remain
 * valid while the args are used.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Draw;

namespace Honeywell.Ldc.Ui
{
    public class MouseEventArgs
    {
        public unsafe MouseEventArgs(IntPtr value)
        {
            data_ = (global::Draw.AreaMouseEventData*)value.ToPointer();
        }

        public unsafe int X
        {
            get
            {
                return data_->X;
            }
        }

        public unsafe int Y
        {
            get
            {
                return data_->Y;
            }
        }

        /// <summary>
        /// Id of the icon under the pointer; 0 when the pointer is over no icon.
        /// </summary>
        public unsafe int IconId
        {
            get
            {
                return data_->IconId;
            }
        }

        /// <summary>
        /// The four edges are returned as stored in the record; no width or height is derived here.
        /// </summary>
        public unsafe int IconLeft
        {
            get
            {
                return data_->IconLeft;
            }
        }

        public unsafe int IconTop
        {
            get
            {
                return data_->IconTop;
            }
        }

        public unsafe int IconRight
        {
            get
            {
                return data_->IconRight;
            }
        }

        public unsafe int IconBottom
        {
            get
            {
                return data_->IconBottom;
            }
        }

        public unsafe bool IsIconsInsideFreeShape
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Any nonzero value counts as true, so a stored 2 reads as true just as 1 does.
                return data_->IsIconsInsideFreeShape != 0;
            }
        }

        private unsafe global::Draw.AreaMouseEventData* data_;
    }
}

/*
 * Holds one native extraction criterion, an id and a regular-expression string, in a 28-byte block
 * allocated through __CbGroupOperator. Managed code reads and writes both fields in place. The
 * string is stored as a native std::wstring, so reads copy it into a managed string and writes go
 * through StringImpl.WStringAssign. NativeHandle hands the block to native calls, and
 * Dispose(true) releases it through DestroyNative.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Draw;

namespace Honeywell.Ldc.Ui
{
    public partial class ExtractCriteria : IDisposable
    {
        public unsafe ExtractCriteria()
        {
            // Allocation comes first and initialisation runs inside try. Because flag is set in
            // both branches, the finally frees the block only when initialisation throws, for
            // example if WStringInit fails.
            global::Draw.ExtractCriteria* ptr = (global::Draw.ExtractCriteria*)__CbGroupOperator.@new(28u);
            bool flag = false;
            global::Draw.ExtractCriteria* draw_ExtractCriteria;
            try
            {
                if (ptr != null)
                {
                    ptr->Id = 0;
                    StringImpl.WStringInit(&ptr->RegEx);
                    draw_ExtractCriteria = ptr;
                    flag = true;
                }
                else
                {
                    // A null allocation is not treated as an error: criteria_ stays null.
                    draw_ExtractCriteria = null;
                    flag = true;
                }
            }
            finally
            {
                if (!flag)
                {
                    __CbGroupOperator.delete(ptr, 28u);
                }
            }
            criteria_ = draw_ExtractCriteria;
        }

        public unsafe int Id
        {
            get
            {
                return criteria_->Id;
            }
            set
            {
                criteria_->Id = value;
            }
        }

        public unsafe string RegEx
        {
            get
            {
                std.wstring* ptr = &criteria_->RegEx;
                char* ptr2 = (char*)ptr;
                bool flag;
                // std::wstring keeps up to 7 wide chars plus a terminator inside the object. Once
                // the reserved capacity _Myres is 8 or more, its first field is a pointer to heap
                // storage, and the text is read from there instead.
                if (8u <= ptr->_Myres)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
                if (flag)
                {
                    ptr2 = (char*)((void*)(*(IntPtr*)ptr));
                }
                // The managed string copies chars up to the first null char.
                return new string(ptr2);
            }
            set
            {
                StringImpl.WStringAssign(&criteria_->RegEx, value);
            }
        }

        public unsafe System.IntPtr NativeHandle
        {
            get
            {
                return (System.IntPtr)criteria_;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DestroyNative();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe global::Draw.ExtractCriteria* criteria_;
    }
}

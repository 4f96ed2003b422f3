/*
 * Holds one native extraction result in a 112-byte block: the criterion id it matched, a block
 * name and tag, the matched text, and a rectangle given by X, Y, Width and Height. The constructor
 * allocates and initialises the block, and the properties read or write its fields in place.
 * Dispose clears the block's strings and frees it, leaving match_ null. The three strings are
 * read-only here and are copied out of their std::wstring storage on every read.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Draw;

namespace Honeywell.Ldc.Ui
{
    public class ExtractMatch : IDisposable
    {
        public unsafe ExtractMatch()
        {
            // Follows the same allocate-then-initialise pattern as ExtractCriteria.
            // ExtractMatchInit runs inside try, and the finally frees the 112 bytes only if it
            // throws.
            global::Draw.ExtractMatch* ptr = (global::Draw.ExtractMatch*)__CbGroupOperator.@new(112u);
            bool flag = false;
            global::Draw.ExtractMatch* draw_ExtractMatch;
            try
            {
                if (ptr != null)
                {
                    draw_ExtractMatch = ExtractMatchImpl.ExtractMatchInit(ptr);
                    flag = true;
                }
                else
                {
                    // If the allocation returns null, match_ ends up null with no exception.
                    draw_ExtractMatch = null;
                    flag = true;
                }
            }
            finally
            {
                if (!flag)
                {
                    __CbGroupOperator.delete(ptr, 112u);
                }
            }
            match_ = draw_ExtractMatch;
        }

        private unsafe void DestroyNative()
        {
            global::Draw.ExtractMatch* ptr = match_;
            if (ptr != null)
            {
                // The strings are cleared first so that their heap buffers are released before the
                // block that holds them is freed.
                ExtractMatchImpl.ExtractMatchClear(ptr);
                __CbGroupOperator.delete((void*)ptr, 112u);
                // Nulling match_ makes a second Dispose, or a later DestroyNative, do nothing.
                match_ = null;
            }
        }

        public unsafe int CriteriaId
        {
            get
            {
                return match_->CriteriaId;
            }
            set
            {
                match_->CriteriaId = value;
            }
        }

        public unsafe string BlockName
        {
            get
            {
                std.wstring* ptr = &match_->BlockName;
                char* ptr2 = (char*)ptr;
                bool flag;
                // Chooses inline or heap storage. At a _Myres of 7 or less the chars sit inside
                // the string object itself; at 8 or more its first field points to them.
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
                return new string(ptr2);
            }
        }

        public unsafe string BlockTag
        {
            get
            {
                std.wstring* ptr = &match_->BlockTag;
                char* ptr2 = (char*)ptr;
                bool flag;
                // Uses the same inline-or-heap choice as BlockName.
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
                return new string(ptr2);
            }
        }

        public unsafe string MatchText
        {
            get
            {
                std.wstring* ptr = &match_->MatchText;
                char* ptr2 = (char*)ptr;
                bool flag;
                // Uses the same inline-or-heap choice as BlockName.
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
                return new string(ptr2);
            }
        }

        /// <summary>
        /// X, Y, Width and Height are written straight into the native block, with no check on sign
        /// or range.
        /// </summary>
        public unsafe double X
        {
            get
            {
                return match_->X;
            }
            set
            {
                match_->X = value;
            }
        }

        public unsafe double Y
        {
            get
            {
                return match_->Y;
            }
            set
            {
                match_->Y = value;
            }
        }

        public unsafe double Width
        {
            get
            {
                return match_->Width;
            }
            set
            {
                match_->Width = value;
            }
        }

        public unsafe double Height
        {
            get
            {
                return match_->Height;
            }
            set
            {
                match_->Height = value;
            }
        }

        public unsafe System.IntPtr NativeHandle
        {
            get
            {
                return (System.IntPtr)match_;
            }
        }

        /// <summary>
        /// Only the disposing path frees native memory. A call with false leaves the block
        /// allocated.
        /// </summary>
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

        private unsafe global::Draw.ExtractMatch* match_;
    }
}

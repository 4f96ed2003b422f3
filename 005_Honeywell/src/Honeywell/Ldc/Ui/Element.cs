using System;
using System.Runtime.CompilerServices;
using Draw;

namespace Honeywell.Ldc.Ui
{
    /// <summary>
    /// Holds a raw native element pointer and never owns or frees it.
    /// </summary>
    public class Element
    {
        public unsafe Element(IntPtr element)
        {
            element_ = (Draw.IElement*)element.ToPointer();
        }

        public unsafe int Id
        {
            get
            {
                // Id reads the first int at the element address, so it relies on the native layout
                // placing the id there.
                return *(int*)element_;
            }
        }

        public unsafe System.IntPtr Handle
        {
            get
            {
                return (System.IntPtr)element_;
            }
        }

        /// <summary>
        /// Replaces the wrapped pointer; Handle and Id then refer to the new element.
        /// </summary>
        public unsafe void native_handle(Draw.IElement* value)
        {
            element_ = value;
        }

        public unsafe Draw.IElement* native_handle()
        {
            return element_;
        }

        protected unsafe Draw.IElement* element_;
    }
}

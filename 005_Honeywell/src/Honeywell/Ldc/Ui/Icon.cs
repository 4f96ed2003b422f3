using System;
using System.Runtime.CompilerServices;
using Draw;

namespace Honeywell.Ldc.Ui
{
    public class Icon : Element
    {
        /// <summary>
        /// Private so callers cannot create an icon with a null handle.
        /// </summary>
        private Icon() : base(IntPtr.Zero)
        {
        }

        public Icon(IntPtr value) : base(value)
        {
        }
    }
}

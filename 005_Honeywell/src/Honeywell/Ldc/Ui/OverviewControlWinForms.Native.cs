using Draw;
using System;

namespace Honeywell.Ldc.Ui
{
    public unsafe partial class OverviewControlWinForms
    {
        /// <summary>
        /// Releases the native overview; nulling the pointer makes a second call do nothing.
        /// </summary>
        private void DeleteObject()
        {
            if (overview_ != null)
            {
                NativeModule.DeleteObject(overview_);
                overview_ = null;
            }
        }
    }
}

using System;
using Draw;

namespace Honeywell.Ldc.Ui
{
    public partial class ExtractCriteria
    {
        /// <summary>
        /// Frees the expression's heap buffer before the 28-byte block; nulling criteria_ makes a
        /// second call do nothing.
        /// </summary>
        private unsafe void DestroyNative()
        {
            global::Draw.ExtractCriteria* ptr = criteria_;
            if (ptr != null)
            {
                StringImpl.WStringFree(&ptr->RegEx);
                __CbGroupOperator.delete(ptr, 28u);
                criteria_ = null;
            }
        }
    }
}

/*
 * Event arguments for the transport's reply events; each carries the request it answers so
 * handlers know which device and packet it belongs to.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.IxdaRen
{
    internal abstract class IxdaRenReponseEventArgs : System.EventArgs
    {
        protected IxdaRenReponseEventArgs(IxdaRenRequest request)
        {
            Request = request;
        }

        public IxdaRenRequest Request { get; }
    }

    /// <summary>
    /// TreeItems holds only the rows of one reply packet, not the whole tree.
    /// </summary>
    internal sealed class IxdaRenTreeEventArgs : IxdaRenReponseEventArgs
    {
        public IxdaRenTreeEventArgs(IxdaRenRequest request, IEnumerable<IxdaRenTreeItem> treeItems)
            : base(request)
        {
            TreeItems = treeItems;
        }

        public IEnumerable<IxdaRenTreeItem> TreeItems { get; }
    }

    /// <summary>
    /// The page may continue an earlier one, which its IsAppended flag reports.
    /// </summary>
    internal sealed class IxdaRenPropertyPageEventArgs : IxdaRenReponseEventArgs
    {
        public IxdaRenPropertyPageEventArgs(IxdaRenRequest request, IxdaRenPropertyPage propertyPage)
            : base(request)
        {
            PropertyPage = propertyPage;
        }

        public IxdaRenPropertyPage PropertyPage { get; }
    }

    /// <summary>
    /// Raised for a failed transaction, carrying the transaction's message or a translated
    /// fallback.
    /// </summary>
    internal sealed class IxdaRenErrorEventArgs : IxdaRenReponseEventArgs
    {
        public IxdaRenErrorEventArgs(IxdaRenRequest request, string error)
            : base(request)
        {
            Error = error;
        }

        public string Error { get; }
    }
}

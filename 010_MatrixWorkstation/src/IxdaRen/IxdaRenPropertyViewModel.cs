/*
 * Exposes one row of a property page for binding: its name, its value and whether it is a header
 * row.
 */
namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenPropertyViewModel
    {
        public IxdaRenPropertyViewModel(IxdaRenProperty model)
        {
            Model = model;
        }

        private IxdaRenProperty Model { get; }

        public string Name => Model.Property;
        public string Value => Model.Value;
        public bool IsHeader => Model.IsHeader;
    }
}

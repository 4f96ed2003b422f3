/*
 * One row of a property page: either a header carrying only text, or a name/value pair with an
 * editable flag.
 */
namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenProperty
    {
        public IxdaRenProperty(string property, string value, bool editable)
        {
            Property = property;
            Value = value;
            IsEditable = editable;
        }

        /// <summary>
        /// Headers have a null value and are never editable.
        /// </summary>
        public IxdaRenProperty(string headerText)
            : this(headerText, null, false)
        {
            IsHeader = true;
        }

        public string Property { get; }

        public string Value { get; }

        public bool IsHeader { get; }

        public bool IsEditable { get; }
    }
}

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// A value that was changed, with the value it had before.
    /// </summary>
    internal sealed class PropertyChange
    {
        public PropertyChange(IPropertyValueViewModel item, object oldValue)
        {
            Item = item;
            OldValue = oldValue;
        }

        public IPropertyValueViewModel Item { get; }

        public object OldValue { get; }

        /// <summary>Puts the old value back.</summary>
        public void Revert() => Item.SetValue(OldValue);

        public bool IsSameAs(PropertyChange other) => Item == other.Item && Equals(OldValue, other.OldValue);
    }
}

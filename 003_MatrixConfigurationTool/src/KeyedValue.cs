/*
 * Immutable key and value pair whose display text is the value's text. A null value shows as an
 * empty string.
 */
namespace Matrix.ConfigurationTool
{
    internal sealed class KeyedValue<TKey, TValue>
    {
        public KeyedValue(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }

        public TValue Value { get; }

        public override string ToString()
        {
            if (Value != null)
            {
                return Value.ToString();
            }

            return string.Empty;
        }
    }
}

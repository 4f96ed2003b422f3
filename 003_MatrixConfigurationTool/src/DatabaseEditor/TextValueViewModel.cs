namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// A text of at most MaxLength characters; a longer text is cut short. Clearing leaves it empty.
    /// </summary>
    internal sealed class TextValueViewModel : PropertyValueViewModel<string>
    {
        public TextValueViewModel(string value, int maxLength)
            : base(value ?? string.Empty)
        {
            MaxLength = maxLength;
        }

        public int MaxLength { get; }

        public override bool ClearValue() => SetValue(string.Empty);

        protected override bool TryConvert(object value, out string result)
        {
            result = value as string;
            if (result != null && result.Length > MaxLength)
            {
                result = result.Substring(0, MaxLength);
            }

            return result != null;
        }
    }
}

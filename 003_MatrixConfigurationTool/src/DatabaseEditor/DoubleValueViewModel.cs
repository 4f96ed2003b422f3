using System.Globalization;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// A size greater than 0, edited as text. A text that is no such number is refused; the value
    /// cannot be cleared.
    /// </summary>
    internal sealed class DoubleValueViewModel : PropertyValueViewModel<string>
    {
        public DoubleValueViewModel(double value)
            : base(value.ToString(CultureInfo.CurrentCulture))
        {
        }

        public double DoubleValue => double.Parse(Value, CultureInfo.CurrentCulture);

        protected override bool TryConvert(object value, out string result)
        {
            result = null;
            if (value is string text && double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var number) && number > 0)
            {
                result = number.ToString(CultureInfo.CurrentCulture);
            }

            return result != null;
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using Matrix.Common;

namespace Matrix.Workstation
{
    /// <summary>
    /// A text block that shows its StringValue translated. A value of the form "#number#text" names
    /// the text's entry in the string tables by its number.
    /// </summary>
    public class StringTextBlock : TextBlock
    {
        public static readonly DependencyProperty StringValueProperty = DependencyProperty.Register(
            nameof(StringValue), typeof(string), typeof(StringTextBlock), new PropertyMetadata(null, OnStringValueChanged));

        public string StringValue
        {
            get { return (string)GetValue(StringValueProperty); }
            set { SetValue(StringValueProperty, value); }
        }

        private static void OnStringValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var value = (string)e.NewValue;
            var number = 0;
            if (value != null && value.StartsWith("#") && value.IndexOf('#', 1) is int end && end > 0 && int.TryParse(value.Substring(1, end - 1), out number))
                value = value.Substring(end + 1);
            ((StringTextBlock)d).Text = value.Translate(number);
        }
    }
}

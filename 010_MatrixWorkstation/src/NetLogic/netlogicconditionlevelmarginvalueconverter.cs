using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Matrix.Workstation.NetLogic
{
    /// <summary>Converts HierarchicalLevel value to Thickness Value.</summary>
    internal sealed class NetLogicConditionLevelMarginValueConverter : IValueConverter
    {
        /// <summary>Converts a value.</summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Left Margin = (9 * HierarchicalLevel) + (18 * (HierarchicalLevel - 1))
            if (value is int hierarchicalLevel)
            {
                // Level 0 gets a fixed top-level margin; deeper levels indent by 9 plus 18 per
                // extra level, so level 1 is 9, level 2 is 36 and level 3 is 63.
                return hierarchicalLevel == 0
                    ? new Thickness(0.0, -2.0, 0.0, -2.0)
                    : new Thickness((9.0 * hierarchicalLevel) + (2 * 9.0 * (hierarchicalLevel - 1)), -2.0, 0.0, -2.0);
            }

            // Non-integer input yields UnsetValue, so the binding falls back to its default
            // margin.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>Converts a value.</summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding is one way only; nothing converts a margin back to a level.
            return DependencyProperty.UnsetValue;
        }
    }
}

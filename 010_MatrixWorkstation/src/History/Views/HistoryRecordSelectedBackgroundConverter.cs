/*
 * Makes a brush from a color, using black for anything that is not a Color. Colors with all three
 * channels above 225 also become black: (230, 240, 250) turns black, while (230, 200, 250) is
 * kept.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace Matrix.Workstation.History.Views
{
    internal sealed class HistoryRecordSelectedBackgroundConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type _, object __, CultureInfo ___)
        {
            var color = Colors.Black;
            var alert = value as Color?;

            if(alert is Color)
            {
                color = alert.Value;
                if(color.B > 225 && color.G > 225 && color.R > 225)
                    color = Colors.Black;
            }

            return new SolidColorBrush(color);
        }
    }
}

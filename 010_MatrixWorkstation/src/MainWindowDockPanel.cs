/*
 * A DockPanel that carries a PulseOpacity dependency property, so styles or animations on the main
 * window can bind to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Matrix.Workstation
{
    internal sealed class MainWindowDockPanel : DockPanel
    {
        public static readonly DependencyProperty PulseOpacityProperty = DependencyProperty.Register(nameof(PulseOpacity), typeof(double), typeof(MainWindowDockPanel));

        public double PulseOpacity
        {
            // The property is registered without a default value, so it reads as 0 until it is
            // set.
            get => (double?)GetValue(PulseOpacityProperty) ?? 0;
            set => SetValue(PulseOpacityProperty, value);
        }
    }
}

/*
 * Builds a count entry in code: a text box bound to Value, with + and - buttons that step it by
 * one. Value binds two-way by default, so a bound view-model property follows each change.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// A count (0 or more) that the user types or steps up and down by one. The text box inside raises
    /// TextChanged, which bubbles up from the control.
    /// </summary>
    public class StepperControl : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(int), typeof(StepperControl), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public StepperControl()
        {
            var text = new TextBox { MinWidth = 40, VerticalContentAlignment = VerticalAlignment.Center };
            // PropertyChanged pushes each keystroke into Value rather than waiting for focus loss;
            // the invariant culture keeps the digits free of local number formatting.
            text.SetBinding(TextBox.TextProperty, new Binding(nameof(Value)) { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, ConverterCulture = CultureInfo.InvariantCulture });
            var up = new Button { Content = "+", MinWidth = 20 };
            up.Click += (sender, e) => Value++;
            var down = new Button { Content = "-", MinWidth = 20 };
            // Math.Max stops the step at 0, so a click at 0 leaves 0.
            down.Click += (sender, e) => Value = System.Math.Max(0, Value - 1);

            var panel = new DockPanel();
            DockPanel.SetDock(up, Dock.Right);
            DockPanel.SetDock(down, Dock.Right);
            panel.Children.Add(up);
            panel.Children.Add(down);
            // The text box is added last so that it fills the space left by the two buttons docked
            // right; + was docked first, so it sits outermost.
            panel.Children.Add(text);
            Content = panel;
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}

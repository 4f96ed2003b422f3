using System.Windows;
using System.Windows.Markup;

namespace Matrix.Workstation.Views
{
    /// <summary>
    /// Wires the named parts of markup that has no x:Class into the generated class that loads it,
    /// as the markup compiler does for an x:Class: the n-th name is passed to Connect(n, part) once
    /// the root is initialized, that is when its markup has loaded. A name that is the key of a
    /// style in the root's resources is passed to the root's IStyleConnector instead.
    /// </summary>
    internal static class ComponentConnector
    {
        public static readonly DependencyProperty NamesProperty = DependencyProperty.RegisterAttached(
            "Names", typeof(string), typeof(ComponentConnector), new PropertyMetadata(null, OnNamesChanged));

        public static string GetNames(DependencyObject element)
        {
            return (string)element.GetValue(NamesProperty);
        }

        public static void SetNames(DependencyObject element, string value)
        {
            element.SetValue(NamesProperty, value);
        }

        private static void OnNamesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var root = (FrameworkElement)d;
            var names = ((string)e.NewValue).Split(' ');
            void Connect()
            {
                for (var i = 0; i < names.Length; i++)
                {
                    var part = root.FindName(names[i]);
                    if (part == null && root.TryFindResource(names[i]) is Style style)
                    {
                        ((IStyleConnector)root).Connect(i + 1, style);
                    }
                    else
                    {
                        ((IComponentConnector)root).Connect(i + 1, part);
                    }
                }
            }

            if (root.IsInitialized)
            {
                Connect();
            }
            else
            {
                root.Initialized += (sender, args) => Connect();
            }
        }
    }
}

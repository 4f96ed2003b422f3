/*
 * Defines the attached properties a TabItemEx uses with TabItemExBehavior: the visibly-loaded
 * flag, the loaded, closed and closing commands, and a force-close switch. Setting any of the
 * three command properties to a non-null value attaches a TabItemExBehavior to the element if none
 * is there yet, so markup only needs to set a command. Clearing a command does not remove the
 * behavior.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.Windows.Controls;
using Matrix.Common;

namespace Matrix.Workstation.Behaviors
{
    internal static class TabItemExExtensions
    {
        /// <summary>
        /// TabItemExBehavior sets this flag itself to keep the loaded command from running again.
        /// Without explicit metadata, its default is the bool default, false.
        /// </summary>
        public static readonly DependencyProperty IsVisiblyLoadedProperty =
            DependencyProperty.RegisterAttached("IsVisiblyLoaded", typeof(bool), typeof(TabItemExExtensions));

        public static void SetIsVisiblyLoaded(this TabItemEx element, bool value)
        {
            element.SetValue(IsVisiblyLoadedProperty, value);
        }

        public static bool GetIsVisiblyLoaded(this TabItemEx element)
        {
            return (bool?)element.GetValue(IsVisiblyLoadedProperty) ?? false;
        }

        public static readonly DependencyProperty VisiblyLoadedCommandProperty =
            DependencyProperty.RegisterAttached("VisiblyLoadedCommand", typeof(ICommand), typeof(TabItemExExtensions), new PropertyMetadata(default(ICommand), OnVisiblyCommandChanged));

        public static void SetVisiblyLoadedCommand(this TabItemEx element, ICommand value)
        {
            element.SetValue(VisiblyLoadedCommandProperty, value);
        }

        public static ICommand GetVisiblyLoadedCommand(this TabItemEx element)
        {
            return element.GetValue(VisiblyLoadedCommandProperty) as ICommand;
        }

        public static readonly DependencyProperty VisiblyClosedCommandProperty =
            DependencyProperty.RegisterAttached("VisiblyClosedCommand", typeof(ICommand), typeof(TabItemExExtensions), new PropertyMetadata(default(ICommand), OnVisiblyCommandChanged));

        public static void SetVisiblyClosedCommand(this TabItemEx element, ICommand value)
        {
            element.SetValue(VisiblyClosedCommandProperty, value);
        }

        public static ICommand GetVisiblyClosedCommand(this TabItemEx element)
        {
            return element.GetValue(VisiblyClosedCommandProperty) as ICommand;
        }

        /// <summary>
        /// This property is typed as object rather than ICommand so it can hold either an
        /// ICancelCommand, whose result can cancel closing, or a plain ICommand. The behavior
        /// checks for both.
        /// </summary>
        public static readonly DependencyProperty VisiblyClosingCommandProperty =
            DependencyProperty.RegisterAttached("VisiblyClosingCommand", typeof(object), typeof(TabItemExExtensions), new PropertyMetadata(default(ICommand), OnVisiblyCommandChanged));

        public static void SetVisiblyClosingCommand(this TabItemEx element, object value)
        {
            element.SetValue(VisiblyClosingCommandProperty, value);
        }

        public static object GetVisiblyClosingCommand(this TabItemEx element)
        {
            return element.GetValue(VisiblyClosingCommandProperty);
        }

        /// <summary>
        /// When true, TabItemExBehavior still runs an ICancelCommand closing command but ignores
        /// its result.
        /// </summary>
        public static readonly DependencyProperty ForceCloseProperty =
            DependencyProperty.RegisterAttached("ForceClose", typeof(bool), typeof(TabItemExExtensions), new PropertyMetadata(false));

        public static void SetForceClose(this UIElement element, bool value)
        {
            element.SetValue(ForceCloseProperty, value);
        }

        public static bool GetForceClose(this UIElement element)
        {
            return (bool?)element.GetValue(ForceCloseProperty) ?? false;
        }

        /// <summary>
        /// This handler is shared by the three command properties. A null new value returns early,
        /// and the FirstOrDefault check stops repeated command assignments from adding a second
        /// behavior.
        /// </summary>
        private static void OnVisiblyCommandChanged(DependencyObject tabItem, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }

            BehaviorCollection behaviors = Interaction.GetBehaviors(tabItem);

            if (behaviors?.FirstOrDefault(b => b is TabItemExBehavior) == null)
            {
                behaviors?.Add(new TabItemExBehavior());
            }
        }
    }
}

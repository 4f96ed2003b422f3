/*
 * Attached properties that let XAML hang commands and permission settings on Infragistics
 * ContentPane docking panes. Setting any of the four command properties to a non-null value adds
 * an IsVisiblyLoadedBehavior to the pane if none is attached. That behavior reads the commands
 * back through the getters here when the pane loads, changes visibility, closes or has closed.
 * IsVisiblyLoaded is the flag the behavior keeps, and ForceClose changes how it treats the closing
 * command. The permission properties work on their own: assigning a ViewPermission swaps in a
 * ContentPaneViewPermissionBehavior, and IsContentViewAllowed shows or collapses the pane's
 * content.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Infragistics.Windows.DockManager;

using Matrix.Common;

namespace Matrix.Workstation.Views
{
    using System.Windows.Interactivity;

    internal static class ContentPaneEx
    {
        /// <summary>
        /// IsVisiblyLoadedBehavior executes this on every IsVisible change with the current
        /// IsVisible value as parameter, so it receives true as well as false.
        /// </summary>
        public static readonly DependencyProperty VisibilityChangeToHiddenCommandProperty = DependencyProperty.RegisterAttached(
            "VisibilityChangeToHiddenCommand", typeof(ICommand), typeof(ContentPaneEx), new PropertyMetadata(null, OnVisiblyCommandChanged));

        public static ICommand GetVisibilityChangeToHiddenCommand(ContentPane element)
        {
            return element.GetValue(VisibilityChangeToHiddenCommandProperty) as ICommand;
        }

        /// <summary>
        /// The parameter is typed object, but SetValue still checks the registered ICommand type,
        /// so only an ICommand or null is accepted.
        /// </summary>
        public static void SetVisibilityChangeToHiddenCommand(ContentPane element, object value)
        {
            element.SetValue(VisibilityChangeToHiddenCommandProperty, value);
        }

        /// <summary>
        /// Returns the same value as GetVisibilityChangeToHiddenCommand.
        /// </summary>
        public static ICommand VisibilityChangeToHiddenCommand(ContentPane element)
        {
            return element.GetValue(VisibilityChangeToHiddenCommandProperty) as ICommand;
        }

        /// <summary>
        /// IsVisiblyLoadedBehavior keeps this true from the moment the pane is both loaded and
        /// visible until it is closed. The property has no change callback, so writing it directly
        /// runs neither the loaded nor the closed command.
        /// </summary>
        public static readonly DependencyProperty IsVisiblyLoadedProperty = DependencyProperty.RegisterAttached(
            "IsVisiblyLoaded", typeof(bool), typeof(ContentPaneEx));

        public static void SetIsVisiblyLoaded(ContentPane element, bool value)
        {
            element.SetValue(IsVisiblyLoadedProperty, value);
        }

        public static bool GetIsVisiblyLoaded(ContentPane element)
        {
            // The property is registered without metadata, so an unset value reads as bool's
            // default, false.
            return (bool?)element.GetValue(IsVisiblyLoadedProperty) ?? false;
        }

        /// <summary>
        /// Executed with a null parameter each time the pane turns visibly loaded.
        /// </summary>
        public static readonly DependencyProperty VisiblyLoadedCommandProperty = DependencyProperty.RegisterAttached(
            "VisiblyLoadedCommand", typeof(ICommand), typeof(ContentPaneEx), new PropertyMetadata(null, OnVisiblyCommandChanged));

        public static void SetVisiblyLoadedCommand(ContentPane element, ICommand value)
        {
            element.SetValue(VisiblyLoadedCommandProperty, value);
        }

        public static ICommand GetVisiblyLoadedCommand(ContentPane element)
        {
            return element.GetValue(VisiblyLoadedCommandProperty) as ICommand;
        }

        /// <summary>
        /// Executed with null when a visibly loaded pane closes, after the flag has been cleared.
        /// </summary>
        public static readonly DependencyProperty VisiblyClosedCommandProperty = DependencyProperty.RegisterAttached(
            "VisiblyClosedCommand", typeof(ICommand), typeof(ContentPaneEx), new PropertyMetadata(null, OnVisiblyCommandChanged));

        public static void SetVisiblyClosedCommand(ContentPane element, ICommand value)
        {
            element.SetValue(VisiblyClosedCommandProperty, value);
        }

        public static ICommand GetVisiblyClosedCommand(ContentPane element)
        {
            return element.GetValue(VisiblyClosedCommandProperty) as ICommand;
        }

        /// <summary>
        /// Typed object because it may hold an ICancelCommand, which can veto the close, or a plain
        /// ICommand, which is only notified. The behavior checks for ICancelCommand first.
        /// </summary>
        public static readonly DependencyProperty VisiblyClosingCommandProperty = DependencyProperty.RegisterAttached(
            "VisiblyClosingCommand", typeof(object), typeof(ContentPaneEx), new PropertyMetadata(null, OnVisiblyCommandChanged));

        public static void SetVisiblyClosingCommand(ContentPane element, object value)
        {
            element.SetValue(VisiblyClosingCommandProperty, value);
        }

        public static object GetVisiblyClosingCommand(ContentPane element)
        {
            return element.GetValue(VisiblyClosingCommandProperty);
        }

        /// <summary>
        /// When true, the closing command still runs, with false as its argument, but its result
        /// can no longer cancel the close.
        /// </summary>
        public static readonly DependencyProperty ForceCloseProperty = DependencyProperty.RegisterAttached(
            "ForceClose", typeof(bool), typeof(ContentPaneEx), new PropertyMetadata(false));

        public static void SetForceClose(UIElement element, bool value)
        {
            element.SetValue(ForceCloseProperty, value);
        }

        public static bool GetForceClose(UIElement element)
        {
            return (bool?)element.GetValue(ForceCloseProperty) ?? false;
        }

        /// <summary>
        /// Shared change callback of all four command properties.
        /// </summary>
        private static void OnVisiblyCommandChanged(DependencyObject contentPane, DependencyPropertyChangedEventArgs e)
        {
            // Clearing a command leaves any attached behavior in place; the behavior then finds a
            // null command and skips it.
            if (e.NewValue == null)
            {
                return;
            }

            var behaviors = Interaction.GetBehaviors(contentPane);
            // Adds the behavior at most once per pane, however many command properties are set. If
            // the collection is null, the check passes but the null-conditional Add does nothing.
            if (behaviors?.FirstOrDefault(b => b is IsVisiblyLoadedBehavior) == null)
            {
                behaviors?.Add(new IsVisiblyLoadedBehavior());
            }
        }

        /// <summary>
        /// Defaults to true, so a pane with no permission behavior counts as viewable. A pane's
        /// content is hidden while it is false.
        /// </summary>
        public static readonly DependencyProperty IsContentViewAllowedProperty = DependencyProperty.RegisterAttached(
            "IsContentViewAllowed", typeof(bool), typeof(ContentPaneEx), new PropertyMetadata(true, OnIsContentViewAllowedChanged));

        /// <summary>
        /// This takes effect only when the element is a ContentPane whose Content is a UIElement.
        /// For any other element the value is stored but nothing is hidden.
        /// </summary>
        private static void OnIsContentViewAllowedChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if ((element as ContentPane)?.Content is UIElement content)
            {
                content.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public static void SetIsContentViewAllowed(UIElement element, bool value)
        {
            element.SetValue(IsContentViewAllowedProperty, value);
        }

        public static bool GetIsContentViewAllowed(UIElement element)
        {
            // The fallback matches the registered default of true.
            return (bool?)element.GetValue(IsContentViewAllowedProperty) ?? true;
        }

        public static readonly DependencyProperty ContentViewPermissionErrorProperty = DependencyProperty.RegisterAttached(
            "ContentViewPermissionError", typeof(string), typeof(ContentPaneEx), new PropertyMetadata(null));

        public static void SetContentViewPermissionError(UIElement element, string value)
        {
            element.SetValue(ContentViewPermissionErrorProperty, value);
        }

        public static string GetContentViewPermissionError(UIElement element)
        {
            // Returns null while the property is unset, because its default is null.
            return element.GetValue(ContentViewPermissionErrorProperty)?.ToString();
        }

        /// <summary>
        /// Each change replaces the pane's permission behavior rather than updating it in place.
        /// </summary>
        public static readonly DependencyProperty ContentViewPermissionProperty = DependencyProperty.RegisterAttached(
            "ContentViewPermission", typeof(ViewPermission), typeof(ContentPaneEx), new PropertyMetadata(null, OnContentViewPermissionChanged));

        /// <summary>
        /// These are extension methods, so callers can write
        /// element.SetContentViewPermission(permission).
        /// </summary>
        public static void SetContentViewPermission(this UIElement element, ViewPermission value)
        {
            element.SetValue(ContentViewPermissionProperty, value);
        }

        public static ViewPermission GetContentViewPermission(this UIElement element)
        {
            return element.GetValue(ContentViewPermissionProperty) as ViewPermission;
        }

        private static void OnContentViewPermissionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Elements other than ContentPane keep the value but get no behavior.
            if (dependencyObject is ContentPane contentPane)
            {
                var behaviors = Interaction.GetBehaviors(contentPane);

                // Removes every existing permission behavior first, so a pane never holds two.
                // ToList takes a snapshot so the removals do not disturb the query being
                // enumerated.
                behaviors.Where(b => b is ContentPaneViewPermissionBehavior).ToList().ForEach(b => behaviors.Remove(b));

                // A null value stops here and leaves the pane with no permission behavior.
                if (e.NewValue is ViewPermission viewPermission)
                {
                    behaviors.Add(new ContentPaneViewPermissionBehavior
                    {
                        ViewPermission = viewPermission
                    });
                }
            }
        }
    }
}

using System.Collections;
using System.Linq;
using Matrix.ConfigurationTool.ViewModels;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// One row of an editor grid: a record whose properties hold its values. A filter hides rows
    /// through IsVisible.
    /// </summary>
    internal abstract class ItemViewModel : BindableBase, IDirtyTracker
    {
        private bool _isVisible = true;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// Whether any of its values changed (an IP address, a ValueViewModel, counts as well).
        /// </summary>
        public bool IsDirty => GetType()
            .GetProperties()
            .Where(property => property.DeclaringType != typeof(ItemViewModel))
            .Select(property => property.GetValue(this))
            .Any(value => value is IDirtyTracker tracker ? tracker.IsDirty : value is ValueViewModel<string> text && text.IsDirty);

        /// <summary>
        /// The value at a property path such as "LinkedMedia.Document" or "StatusClassIcons[2].Icon";
        /// null where the path leads nowhere.
        /// </summary>
        public object GetValue(string propertyPath)
        {
            object value = this;
            foreach (var part in propertyPath.Split('.'))
            {
                var bracket = part.IndexOf('[');
                var name = bracket < 0 ? part : part.Substring(0, bracket);
                value = value?.GetType().GetProperty(name)?.GetValue(value);
                if (bracket >= 0)
                {
                    var index = int.Parse(part.Substring(bracket + 1, part.Length - bracket - 2));
                    value = value is IList list && index < list.Count ? list[index] : null;
                }
            }

            return value;
        }
    }
}

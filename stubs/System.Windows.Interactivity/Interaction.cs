// Stand-in for System.Windows.Interactivity's Interaction and BehaviorCollection (Blend SDK): the
// Behaviors attached collection, which attaches what is added to its owner and detaches what leaves.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Holds the behaviors attached to an object.
    /// </summary>
    public static partial class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction));

        /// <summary>
        /// The behaviors of the object, created empty on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }

    /// <summary>
    /// The behaviors of one object.
    /// </summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            item.Attach(owner);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Behavior item)
        {
            this[index].Detach();
            item.Attach(owner);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Behavior behavior in this)
                behavior.Detach();
            base.ClearItems();
        }
    }
}

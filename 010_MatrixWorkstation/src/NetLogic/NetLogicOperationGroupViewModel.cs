/*
 * Models one AND/OR group in a net logic equation tree and the edits a user can make to it.
 * Children holds conditions and nested groups, and its change handler is what links each child
 * back to this group, so moving an item between Children collections is how the tree gets
 * restructured. Each group watches its parent's properties and child list to refresh which
 * commands are available. Any operator, inversion or membership change raises TreeChanged on this
 * group and on every ancestor. Edits that create or move an item make it the equation's current
 * item.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Infragistics.Collections;
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicOperationGroupViewModel : NetLogicEquationTreeItemViewModel
    {
        private LogicOperator _operatorType;
        private NetLogicOperationGroupViewModel _parent;
        private bool _isInverted;

        /// <summary>
        /// Handlers are attached here so Name refresh and child linking work from the first edit; a
        /// new group has no parent, so Insert, Remove, Indent and Unindent start unavailable.
        /// </summary>
        public NetLogicOperationGroupViewModel(NetLogicEquationViewModel equation, NetLogicEditorOptionCache cache)
        {
            Equation = equation;
            Cache = cache;
            Children = new ObservableCollectionExtended<NetLogicEquationTreeItemViewModel>();

            AndCommand = new DelegateCommand(And);
            OrCommand = new DelegateCommand(Or);
            InvertCommand = new DelegateCommand(Invert);
            AddCommand = new DelegateCommand(Add);
            InsertCommand = new DelegateCommand(Insert, CanRemoveOrInsert);
            RemoveCommand = new DelegateCommand(Remove, CanRemoveOrInsert);
            IndentCommand = new DelegateCommand(Indent, CanIndent);
            UnindentCommand = new DelegateCommand(Unindent, CanUnindent);

            PropertyChanged += OnPropertyChanged;
            Children.CollectionChanged += OnChildrenCollectionChanged;
        }

        public event EventHandler TreeChanged;

        private NetLogicEditorOptionCache Cache { get; }
        private NetLogicEquationViewModel Equation { get; }

        /// <summary>
        /// Built from translated text: for example an inverted group with OperatorType Or reads
        /// "OR" followed by a space and "NOT".
        /// </summary>
        public string Name
        {
            get
            {
                var name = OperatorType == LogicOperator.And ? "AND".Translate(5849) : "OR".Translate(5851);
                if (IsInverted)
                {
                    name = name + " " + "NOT".Translate(5852);
                }

                return name;
            }
        }

        public LogicOperator OperatorType
        {
            get => _operatorType;
            set => SetProperty(ref _operatorType, value);
        }

        public bool IsInverted
        {
            get => _isInverted;
            set => SetProperty(ref _isInverted, value);
        }

        /// <summary>
        /// Besides storing the link, the setter moves this group's subscriptions from the old
        /// parent to the new one and re-evaluates the four commands that depend on having a parent.
        /// </summary>
        public NetLogicOperationGroupViewModel Parent
        {
            get => _parent;
            // Only a parent's Children change handler assigns this, so adding to or removing from
            // a Children collection is the single way to attach or detach a group.
            private set
            {
                var oldParent = _parent;
                // SetProperty returns false for an unchanged value, which keeps handlers from
                // being subscribed twice to the same parent.
                if (SetProperty(ref _parent, value))
                {
                    if (oldParent != null)
                    {
                        oldParent.PropertyChanged -= OnParentPropertyChanged;
                        oldParent.Children.CollectionChanged -= OnParentChildrenCollectionChanged;
                    }

                    if (_parent != null)
                    {
                        _parent.PropertyChanged += OnParentPropertyChanged;
                        _parent.Children.CollectionChanged += OnParentChildrenCollectionChanged;
                    }

                    UnindentCommand.RaiseCanExecuteChanged();
                    RemoveCommand.RaiseCanExecuteChanged();
                    InsertCommand.RaiseCanExecuteChanged();
                    IndentCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ObservableCollectionExtended<NetLogicEquationTreeItemViewModel> Children { get; }

        /// <summary>
        /// Evaluated lazily and depth first in child order on each access, so callers that count or
        /// index the result call ToList.
        /// </summary>
        public IEnumerable<NetLogicConditionViewModel> DescendentConditions => GetDescendentConditionsRecursive(this);

        /// <summary>
        /// Counts ancestors by walking up Parent: the root is 0 and a group directly under the root
        /// is 1.
        /// </summary>
        internal int Depth
        {
            get
            {
                var depth = 0;
                for (var parent = Parent; parent != null; parent = parent.Parent)
                {
                    depth++;
                }

                return depth;
            }
        }

        internal NetLogicEquationTreeItemViewModel NextSibling
        {
            get
            {
                // Null for the root and for the last child of its parent.
                if (Parent != null && this != Parent?.Children.Last())
                {
                    return Parent.Children[Parent.Children.IndexOf(this) + 1];
                }

                return null;
            }
        }

        /// <summary>
        /// Appends an empty condition to this group and selects it for editing.
        /// </summary>
        public void Add()
        {
            var condition = new NetLogicConditionViewModel(null, Cache, Equation);
            Children.Add(condition);
            Equation.CurrentEquationItem = condition;
        }

        private void Insert()
        {
            if (!CanRemoveOrInsert())
            {
                return;
            }

            // Inserting at this group's own index puts the new condition just before the group and
            // shifts the group one place right.
            var index = Parent.Children.IndexOf(this);
            var condition = new NetLogicConditionViewModel(null, Cache, Equation);
            Parent.Children.Insert(index, condition);
            Equation.CurrentEquationItem = condition;
        }

        /// <summary>
        /// Dissolves this group and splices its children into the parent at its former position,
        /// keeping their order. For example, parent [A, G, B] with G holding [x, y]: G is removed
        /// at index 1, giving [A, B], then x goes in at 1 and y at 2, giving [A, x, y, B].
        /// </summary>
        public void Remove()
        {
            if (!CanRemoveOrInsert())
            {
                return;
            }

            var index = Parent.Children.IndexOf(this);
            // Captured before removal, because removing this group from the parent's Children sets
            // Parent to null.
            var parent = Parent;
            Parent.Children.Remove(this);

            foreach (var child in Children)
            {
                if (index > parent.Children.Count)
                {
                    parent.Children.Add(child);
                }
                else
                {
                    // Each insertion runs the parent's Children handler, which relinks the moved
                    // child to the parent.
                    parent.Children.Insert(index++, child);
                }
            }

            // Empties the dissolved group so it no longer lists items that now belong to the
            // parent.
            Children.Clear();
        }

        private void And()
        {
            OperatorType = LogicOperator.And;
        }

        private void Or()
        {
            OperatorType = LogicOperator.Or;
        }

        /// <summary>
        /// With exactly one descendant condition the inversion is applied to that condition instead
        /// of the group; with zero or several, the group's own flag toggles.
        /// </summary>
        private void Invert()
        {
            var conditions = DescendentConditions.ToList();
            if (conditions.Count == 1)
            {
                conditions[0].IsInverted = !conditions[0].IsInverted;
                return;
            }

            IsInverted = !IsInverted;
        }

        private void Indent()
        {
            if (!CanIndent())
            {
                return;
            }

            // Parent is captured because removing this group from the list sets Parent to null;
            // index - 1 stays valid since the removal only shifts items after it.
            var parent = Parent;
            var index = Parent.Children.IndexOf(this);
            Parent.Children.Remove(this);
            ((NetLogicOperationGroupViewModel)parent.Children[index - 1]).Children.Add(this);
            Equation.CurrentEquationItem = this;
        }

        private void Unindent()
        {
            if (!CanUnindent())
            {
                return;
            }

            // Both the parent and the target index are taken before removal, because removal
            // clears Parent.
            var parent = Parent;
            // The group lands directly after its old parent inside the grandparent.
            var index = Parent.Parent.Children.IndexOf(Parent) + 1;
            Parent.Children.Remove(this);
            parent.Parent.Children.InsertSafe(index, this);
            Equation.CurrentEquationItem = this;

            // If the old parent is left holding only one nested group, the old parent is dissolved
            // so its single group moves up into the grandparent; for example G [H] becomes H in
            // G's place.
            if (parent.Children.Count == 1 && parent.Children[0] is NetLogicOperationGroupViewModel)
            {
                parent.Remove();
            }
        }

        private bool CanRemoveOrInsert()
        {
            return Parent != null;
        }

        private bool CanUnindent()
        {
            // Unindenting needs a grandparent to move into.
            return Parent?.Parent != null;
        }

        /// <summary>
        /// Indenting moves this group into the previous sibling, so that sibling must exist and
        /// must be a group.
        /// </summary>
        private bool CanIndent()
        {
            if (Parent == null)
            {
                return false;
            }

            var index = Parent.Children.IndexOf(this);
            if (index == 0)
            {
                return false;
            }

            return Parent.Children[index - 1] is NetLogicOperationGroupViewModel;
        }

        /// <summary>
        /// Raises TreeChanged on this group and then on each ancestor up to the root.
        /// </summary>
        public void NotifyTreeChanged()
        {
            TreeChanged?.Invoke(this, EventArgs.Empty);
            Parent?.NotifyTreeChanged();
        }

        /// <summary>
        /// Any child that is not a condition is cast to a group, so Children is expected to hold
        /// only these two kinds.
        /// </summary>
        private static IEnumerable<NetLogicConditionViewModel> GetDescendentConditionsRecursive(NetLogicOperationGroupViewModel parent)
        {
            foreach (var item in parent.Children)
            {
                if (item is NetLogicConditionViewModel condition)
                {
                    yield return condition;
                }
                else
                {
                    var group = (NetLogicOperationGroupViewModel)item;
                    foreach (var descendent in group.DescendentConditions)
                    {
                        yield return descendent;
                    }
                }
            }
        }

        /// <summary>
        /// Name depends on OperatorType and IsInverted, so a change to either re-announces Name and
        /// signals the tree.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            if (propertyName == nameof(OperatorType) || propertyName == nameof(IsInverted))
            {
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Name)));
                NotifyTreeChanged();
            }
        }

        /// <summary>
        /// The parent gaining or losing its own parent decides whether a grandparent exists, and
        /// that governs Unindent.
        /// </summary>
        private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Parent))
            {
                UnindentCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Any change among siblings can change which item precedes this one and so whether Indent
        /// is possible.
        /// </summary>
        private void OnParentChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IndentCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Keeps every child's back-reference in step with the collection: added items point at
        /// this group and removed items are unlinked.
        /// </summary>
        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is NetLogicOperationGroupViewModel group)
                    {
                        group.Parent = this;
                    }
                    else
                    {
                        ((NetLogicConditionViewModel)item).OperationGroup = this;
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    if (item is NetLogicOperationGroupViewModel group)
                    {
                        group.Parent = null;
                    }
                    else
                    {
                        ((NetLogicConditionViewModel)item).OperationGroup = null;
                    }
                }

                // When removals leave an inverted group with a single condition, the inversion
                // moves onto that condition, matching what Invert does in the single-condition
                // case.
                if (IsInverted)
                {
                    var conditions = DescendentConditions.ToList();
                    if (conditions.Count == 1)
                    {
                        IsInverted = false;
                        conditions[0].IsInverted = !conditions[0].IsInverted;
                    }
                }
            }

            // Runs for every collection change, including ones with no added or removed items.
            NotifyTreeChanged();
        }
    }
}

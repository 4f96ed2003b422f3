/*
 * Builds a view-model tree of operation groups and condition view models from a logic equation
 * model. Convert dispatches on the equation's content, and the private methods recurse through
 * nested groups, adding each new node to the Children of the group passed down. In a collection
 * that mixes operators, the outer group takes OR and each run of AND operands becomes a child
 * group, so AND binds tighter than OR.
 */
using System.Linq;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class LogicEquationToViewModelConverter
    {
        /// <summary>
        /// Both arguments are handed to every group and condition view model created here; the
        /// equation view model owns the tree and is separate from the ILogicEquation given to
        /// Convert.
        /// </summary>
        public LogicEquationToViewModelConverter(NetLogicEquationViewModel equation, NetLogicEditorOptionCache cache)
        {
            Equation = equation;
            Cache = cache;
        }

        private NetLogicEditorOptionCache Cache { get; }

        private NetLogicEquationViewModel Equation { get; }

        public NetLogicOperationGroupViewModel Convert(ILogicEquation equation)
        {
            if (equation == null)
            {
                return null;
            }

            if (equation.Content is ILogicComputableGroup computableGroup)
            {
                return AddComputableGroup(computableGroup, null);
            }

            if (equation.Content is ILogicOperationCollection operationCollection)
            {
                return AddOperationCollection(operationCollection, null, false);
            }

            // A lone condition gets a wrapping group so that the caller receives a group as the
            // root; content of any other kind returns null.
            if (equation.Content is NetLogicCondition condition)
            {
                var orGroup = new NetLogicOperationGroupViewModel(Equation, Cache);
                AddSingleCondition(condition, orGroup);
                return orGroup;
            }

            return null;
        }

        private NetLogicOperationGroupViewModel AddComputableGroup(ILogicComputableGroup group, NetLogicOperationGroupViewModel parent)
        {
            // Only the outermost group's inversion is read; the loop then steps through groups
            // that hold nothing but another group, and the innermost content must be an operation
            // collection or the cast throws.
            bool invert = group.IsInverted;

            while (group.Content is ILogicComputableGroup computableGroup)
            {
                group = computableGroup;
            }

            return AddOperationCollection((ILogicOperationCollection)group.Content, parent, invert);
        }

        private NetLogicOperationGroupViewModel AddOperationCollection(ILogicOperationCollection operationCollection, NetLogicOperationGroupViewModel parent, bool inverted)
        {
            bool useOrOperator = operationCollection.Any(o => o.Operator == LogicOperator.Or);

            var group = new NetLogicOperationGroupViewModel(Equation, Cache)
                        {
                            IsInverted = inverted,
                            OperatorType = useOrOperator ? LogicOperator.Or : LogicOperator.And
                        };

            // With a parent, the group is attached before its children are filled; at the top
            // level the caller receives it unattached.
            parent?.Children.Add(group);

            // Only the first operation's left operand is added; after that only right operands are
            // read, so each operation's left is taken to be the previous right. First throws on an
            // empty collection.
            AddOperationCondition(operationCollection.First().LeftCondition, group, operationCollection.First().Operator);

            var operations = operationCollection.ToList();

            for (int i = 0; i < operations.Count; i++)
            {
                var operation = operations[i];
                // At the last operation the group's own operator stands in, so no new sub-group
                // can open there.
                var nextOperator = i + 1 < operations.Count ? operations[i + 1].Operator : group.OperatorType;

                // Trace for A AND B OR C AND D (operations A-B AND, B-C OR, C-D AND) in an OR
                // group: A and B land in an AND child group, at the OR step the next operator is
                // AND so a new AND child opens for C, and D joins it, giving OR[AND[A,B],
                // AND[C,D]].
                if (operation.Operator == group.OperatorType && nextOperator != group.OperatorType)
                {
                    // This operand begins a run of the other operator, so it opens a new sub-group.
                    group.Children.Add(new NetLogicOperationGroupViewModel(Equation, Cache) { IsInverted = false, OperatorType = nextOperator });
                    AddOperationCondition(operation.RightCondition, group, nextOperator);
                }
                else
                {
                    AddOperationCondition(operation.RightCondition, group, operation.Operator);
                }
            }

            return group;
        }

        private void AddOperationCondition(ILogicCondition condition, NetLogicOperationGroupViewModel parent, LogicOperator @operator)
        {
            // A matching operator adds the condition straight to the group; otherwise it goes into
            // the last child when that child is a group, or into a new child group of that
            // operator, which is how runs of the other operator collect together.
            if (@operator == parent.OperatorType)
            {
                AddLogicCondition(condition, parent);
            }
            else
            {
                if (!(parent.Children.LastOrDefault() is NetLogicOperationGroupViewModel group))
                {
                    group = new NetLogicOperationGroupViewModel(Equation, Cache)
                            {
                                IsInverted = false,
                                OperatorType = @operator
                            };
                    parent.Children.Add(group);
                }

                AddLogicCondition(condition, group);
            }
        }

        private void AddLogicCondition(ILogicCondition condition, NetLogicOperationGroupViewModel parent)
        {
            if (condition is NetLogicCondition c)
            {
                AddSingleCondition(c, parent);
            }
            else
            {
                AddComputableGroup((ILogicComputableGroup)condition, parent);
            }
        }

        private void AddSingleCondition(NetLogicCondition condition, NetLogicOperationGroupViewModel parent)
        {
            parent.Children.Add(new NetLogicConditionViewModel(condition, Cache, Equation));
        }
    }
}

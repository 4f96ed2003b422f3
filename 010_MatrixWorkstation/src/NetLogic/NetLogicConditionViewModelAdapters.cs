/*
 * Turns the view-model tree of operation groups and conditions back into a logic equation model,
 * builds a variant whose conditions evaluate from the view models' live state, and renders the
 * tree as text. ConvertOperator and ConvertItem recurse through the groups, and ConvertCondition
 * is the one virtual step, so the test converter reuses the tree walk and swaps only how leaves
 * are built. The string converter walks the same tree, writing each condition by its Index.
 */
using System.Linq;
using System.Text;

using Matrix.Common;

namespace Matrix.Workstation.NetLogic
{
    internal class NetLogicConditionViewModelToLogicEquationConverter
    {
        /// <summary>
        /// A null root yields an equation with no content set rather than null.
        /// </summary>
        public ILogicEquation Convert(NetLogicOperationGroupViewModel equationRoot) => equationRoot == null
                                                                                           ? new LogicEquation()
                                                                                           : new LogicEquation
                                                                                             {
                                                                                                 Content = ConvertOperator(equationRoot)
                                                                                             };

        private ILogicCondition ConvertItem(NetLogicEquationTreeItemViewModel item) => item is NetLogicOperationGroupViewModel operationGroup
                                                                                           ? ConvertOperator(operationGroup)
                                                                                           : (ILogicCondition)ConvertCondition((NetLogicConditionViewModel)item);

        private ILogicCondition ConvertOperator(NetLogicOperationGroupViewModel vmParent)
        {
            // A group with one child that is not inverted is flattened into that child.
            if (vmParent.Children.Count == 1 && !vmParent.IsInverted)
            {
                return vmParent.Children[0] is NetLogicOperationGroupViewModel group
                           ? ConvertOperator(group)
                           : ConvertCondition((NetLogicConditionViewModel)vmParent.Children[0]);
            }

            // Each remaining group becomes a computable group carrying its inversion, whose
            // operation collection pairs neighbouring children under the group's operator.
            var operationCollection = new LogicOperationCollection();
            var computableGroup = new LogicComputableGroup
            {
                IsInverted = vmParent.IsInverted,
                Content = operationCollection
            };

            // For children A, B, C under AND this builds (A AND B) and (B AND C), so ConvertItem
            // runs twice for each middle child; with zero children the collection stays empty.
            for (int i = 1; i < vmParent.Children.Count; i++)
            {
                operationCollection.Add(new LogicOperation
                {
                    LeftCondition = ConvertItem(vmParent.Children[i - 1]),
                    Operator = vmParent.OperatorType,
                    RightCondition = ConvertItem(vmParent.Children[i])
                });
            }

            // An inverted group with one child holds that child alone, so the group keeps its
            // inversion.
            if (vmParent.Children.Count == 1)
            {
                computableGroup.Content = ConvertItem(vmParent.Children[0]);
            }

            return computableGroup;
        }

        protected virtual LogicCondition ConvertCondition(NetLogicConditionViewModel viewModel)
        {
            // A condition counts as off-normal when no normal status is chosen or the chosen one
            // is not applicable; the status id then comes from whichever choice matches and stays
            // null when that choice is missing or Any.
            bool isOffnormal = viewModel.NormalStatus == null || viewModel.NormalStatus.IsNotApplicable;

            int? status = null;

            if (isOffnormal && viewModel.OffnormalStatus != null && !viewModel.OffnormalStatus.IsAny)
            {
                status = viewModel.OffnormalStatus.Id;
            }
            else if (!isOffnormal && viewModel.NormalStatus != null && !viewModel.NormalStatus.IsAny)
            {
                status = viewModel.NormalStatus.Id;
            }

            // A network or point type id of -1 is written as default, as is a missing item, whose
            // null Id also differs from -1; node and point keep their address as is.
            return new NetLogicCondition
                   {
                       Network = viewModel.Network?.Id != -1 ? viewModel.Network?.Id : default,
                       Node = viewModel.Node?.Address,
                       Device = viewModel.Device?.Address,
                       DeviceType = viewModel.DeviceType?.Id != -1 ? viewModel.DeviceType?.Id : default,
                       Status = status,
                       IsOffnormal = isOffnormal,
                       IsInverted = viewModel.IsInverted
                   };
        }
    }

    internal sealed class NetLogicConditionViewModelToTestLogicEquationConverter : NetLogicConditionViewModelToLogicEquationConverter
    {
        /// <summary>
        /// Leaves wrap the view models instead of copying their values, so evaluating the result
        /// reflects each condition's current IsActive and IsInverted.
        /// </summary>
        protected override LogicCondition ConvertCondition(NetLogicConditionViewModel viewModel) => new NetLogicTestCondition(viewModel);
    }

    internal sealed class NetLogicTestCondition : LogicCondition
    {
        public NetLogicTestCondition(NetLogicConditionViewModel condition)
        {
            Condition = condition;
        }

        private NetLogicConditionViewModel Condition { get; }

        public override bool IsInverted
        {
            get => Condition.IsInverted;
            // Writes are ignored; inversion is always read from the wrapped view model.
            set { }
        }

        public override bool Evaluate()
        {
            // XOR applies the inversion: active and not inverted gives true, active and inverted
            // gives false, inactive and inverted gives true.
            return IsInverted ^ Condition.IsActive;
        }
    }

    internal sealed class NetLogicConditionViewModelToStringConverter
    {
        public string Convert(NetLogicOperationGroupViewModel equationRoot)
        {
            var text = new StringBuilder();
            AppendOperator(text, equationRoot);
            return text.ToString();
        }

        private static void AppendItem(StringBuilder text, NetLogicEquationTreeItemViewModel item)
        {
            if (item is NetLogicOperationGroupViewModel operationGroup)
            {
                AppendOperator(text, operationGroup);
            }
            else
            {
                AppendCondition(text, (NetLogicConditionViewModel)item);
            }
        }

        private static void AppendOperator(StringBuilder text, NetLogicOperationGroupViewModel operation)
        {
            if (operation.IsInverted)
            {
                text.Append("NOT".Translate()).Append(" ");
            }

            // Groups with more than one child are bracketed and joined by the translated operator
            // word, e.g. OR over AND[1,2] and NOT 3 gives ((1 AND 2) OR NOT 3); a single child is
            // written without brackets, and an empty group writes at most its NOT prefix.
            if (operation.Children.Count > 1)
            {
                text.Append("(");

                AppendItem(text, operation.Children[0]);

                foreach (var child in operation.Children.Skip(1))
                {
                    if (operation.OperatorType == LogicOperator.And)
                    {
                        text.Append(" ").Append("AND".Translate()).Append(" ");
                    }
                    else
                    {
                        text.Append(" ").Append("OR".Translate()).Append(" ");
                    }

                    AppendItem(text, child);
                }

                text.Append(")");
            }
            else if (operation.Children.Count == 1)
            {
                if (operation.Children[0] is NetLogicOperationGroupViewModel operationGroup)
                {
                    AppendOperator(text, operationGroup);
                }
                else
                {
                    AppendCondition(text, (NetLogicConditionViewModel)operation.Children[0]);
                }
            }
        }

        private static void AppendCondition(StringBuilder text, NetLogicConditionViewModel condition)
        {
            if (condition.IsInverted)
            {
                text.Append("NOT".Translate()).Append(" ");
            }

            // Conditions appear by their Index, not their name.
            text.Append(condition.Index);
        }
    }
}

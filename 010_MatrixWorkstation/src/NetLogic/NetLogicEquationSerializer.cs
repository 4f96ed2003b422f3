/*
 * Turns a LogicEquation tree back into the string form that NetLogicEquationParser reads.
 * BuildEquationComponent recurses over groups, operation collections and conditions, passing down
 * the operator symbol that precedes each right-hand item. That symbol is written after a
 * condition's '~' but before a group's, giving "+~(X" and "~+(", which are the spots where the
 * parser looks for '~'.
 */
using System;
using System.Text;

namespace Matrix.Workstation.NetLogic
{
    /// <summary>
    /// Converts an <see cref="LogicEquation"/> to a equation string.
    /// </summary>
    internal sealed class NetLogicEquationSerializer
    {
        public string Convert(ILogicEquation equation)
        {
            // A null equation or null content falls through to the default branch and gives an
            // empty string.
            return BuildEquationComponent(equation?.Content, string.Empty);
        }

        private static string BuildEquationComponent(object component, string operation)
        {
            switch (component)
            {
                case ILogicComputableGroup group:
                    var groupInvertedIndicator  = group.IsInverted ? "~" : string.Empty;
                    return $"{groupInvertedIndicator}{operation}({BuildEquationComponent(group.Content, string.Empty)})";

                // Each operation's left condition is the previous one's right, so only the first
                // Left is written; a And b Or c gives "a+b-c".
                case ILogicOperationCollection operationCollection:
                    var result      = new StringBuilder();
                    var firstItem   = true;
                    foreach (var item in operationCollection)
                    {
                        if (firstItem)
                        {
                            result.Append(BuildEquationComponent(item.LeftCondition, String.Empty));
                            firstItem = false;
                        }

                        // Any operator other than And is written as "-".
                        var separator = item.Operator == LogicOperator.And ? "+" : "-";
                        result.Append(BuildEquationComponent(item.RightCondition, separator));
                    }

                    return result.ToString();

                case NetLogicCondition condition:
                    return $"{operation}{BuildCondition(condition)}";

                default:
                    return string.Empty;
            }
        }

        private static string BuildCondition(NetLogicCondition condition)
        {
            var notIndicator    = condition.IsInverted ? "~" : string.Empty;
            // "*" marks a null field, which the parser reads back as null.
            var network         = condition.Network.HasValue ? condition.Network.Value.ToStringInvariant() : "*";
            var node            = condition.Node ?? "*";
            var device          = condition.Device ?? "*";
            var deviceType      = condition.DeviceType.HasValue ? condition.DeviceType.Value.ToStringInvariant() : "*";
            var offnormal       = condition.IsOffnormal ? "255" : "000";
            var status          = condition.Status.HasValue ? condition.Status.Value.ToStringInvariant() : "*";

            // For network 1, node "2", device "3", type 4, offnormal, status 5, this gives
            // "(X1.N2.D3.T4.E2555)", the status unpadded. Null fields become "*", and a null status
            // gives "000*" or "255*".
            return $"{notIndicator}(X{network}.N{node}.D{device}.T{deviceType}.E{offnormal}{status})";
        }
    }
}

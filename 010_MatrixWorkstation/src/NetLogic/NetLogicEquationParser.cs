/*
 * Parses a NetLogic equation string into a LogicEquation tree plus a flat list of its conditions
 * in order of appearance. Convert walks the string with one shared index, offering each position
 * to the condition, operator, group-start and group-end readers in turn; a reader either consumes
 * characters and advances the index or declines. A stack holds the open containers: the equation
 * at the bottom, groups pushed at '(' and popped at ')', and an operation collection kept on top
 * while a chain of operators is in progress. Any exception while parsing, including one from null
 * or malformed input, yields NetLogicEquationParseResult.Error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Matrix.Workstation.NetLogic
{
    /// <summary>
    /// Converts a <see cref="NetLogicEquation"/> equation string into an <see cref="LogicEquation"/>.
    /// </summary>
    internal sealed class NetLogicEquationParser
    {
        private const char OrToken                  = '-';
        private const char AndToken                 = '+';
        private const char NotToken                 = '~';
        private const char AnyToken                 = '*';
        private const char ConditionContentStartToken = 'X';
        /// <summary>
        /// Condition and group share '(' and ')'; only the 'X' right after '(' marks a condition.
        /// </summary>
        private const char ConditionStartToken      = '(';
        private const char GroupStartToken          = '(';
        private const char ConditionEndToken        = ')';
        private const char GroupEndToken            = ')';

        /// <summary>
        /// Convert the equation string to a an <see cref="LogicEquation"/>.
        /// </summary>
        /// <param name="value">The equation string to convert.</param>
        public NetLogicEquationParseResult Convert(string value)
        {
            var equation     = new LogicEquation();
            var conditions   = new List<NetLogicCondition>();

            try
            {
                // The equation is the bottom container; groups and operation collections are
                // pushed above it.
                var containerStack = new Stack<ILogicComputable>(new [] { equation });
                var lastCharacterIndex = value.Length - 1;

                var i = 0;
                while (i <= lastCharacterIndex)
                {
                    // The condition reader must run before the group-start reader, since both
                    // begin at '('.
                    if (TryParseCondition(value, containerStack, conditions, ref i)) continue;
                    if (TryParseLogicOperator(value, containerStack, ref i)) continue;
                    if (TryParseLogicGroupStart(value, containerStack, ref i)) continue;
                    if (TryParseLogicGroupEnd(value, containerStack, ref i)) continue;
                    // Characters no reader accepts, such as '~', are skipped here and read instead
                    // by looking back from the next '('.
                    ++i;
                }
            }
            catch
            {
                return NetLogicEquationParseResult.Error;
            }

            return new NetLogicEquationParseResult(equation, conditions);
        }

        private static bool TryParseCondition(string value, Stack<ILogicComputable> containerStack, ICollection<NetLogicCondition> conditions, ref int index)
        {
            // Reading value[index + 1] past the end throws, which Convert turns into Error.
            if (value[index] != ConditionStartToken || value[index + 1] != ConditionContentStartToken) return false;

            var condition = ParseCondition(value, ref index);
            conditions.Add(condition);

            // index now sits just past the condition's ')'; a following '~', '-' or '+' means the
            // condition starts or continues an operation chain.
            var hasNextOperation = index < value.Length && value[index].In(NotToken, OrToken, AndToken);
            AddCondition(containerStack, condition, hasNextOperation);
            return true;
        }

        private static bool TryParseLogicOperator(string value, Stack<ILogicComputable> containerStack, ref int index)
        {
            // Sets the operator of the pending last operation; the top of the stack must be an
            // operation collection here, or the cast throws and Convert returns Error.
            if (!value[index].In(AndToken, OrToken)) return false;

            var logicOperator = value[index] == AndToken ? LogicOperator.And : LogicOperator.Or;
            ((ILogicOperationCollection)containerStack.Peek()).Last().Operator = logicOperator;
            ++index;
            return true;
        }

        private static bool TryParseLogicGroupStart(string value, Stack<ILogicComputable> containerStack, ref int index)
        {
            if (value[index] != GroupStartToken) return false;

            bool isInverted;
            // Inverted when '~' directly precedes '(' or precedes the operator before it, as in
            // "~(" and "~+("; at index 0 or 1 only the first form can apply.
            if (index > 1)
                isInverted = value[index - 1] == NotToken || (value[index - 1].In(AndToken, OrToken) && value[index - 2] == NotToken);
            else
                isInverted = index > 0 && value[index - 1] == NotToken;

            containerStack.Push(new LogicComputableGroup { IsInverted = isInverted });
            ++index;
            return true;
        }

        private static bool TryParseLogicGroupEnd(string value, Stack<ILogicComputable> containerStack, ref int index)
        {
            if (value[index] != GroupEndToken) return false;

            // A chain inside the group was already popped by AddCondition when its last condition
            // was read, so the group is on top; anything else fails the parse.
            var group = containerStack.Pop() as ILogicComputableGroup;
            if (@group == null)
                throw new Exception("NetLogic parsing error. No logic group found to close");

            var lastIndex = value.Length - 1;

            // Checking index < lastIndex keeps index + 1 in range.
            var followedByNextOperation = index < lastIndex && (
                  value[index + 1] == NotToken
               || value[index + 1] == OrToken
               || value[index + 1] == AndToken);

            // The closed group joins the container below as a condition in its own right.
            AddCondition(containerStack, group, followedByNextOperation);
            ++index;
            return true;
        }

        private static NetLogicCondition ParseCondition(string condition, ref int index)
        {
            // A '~' directly before the '(' ("~(X", "+~(X") inverts the condition, and so does one
            // two characters back ("~+(X") unless a '(' lies between: that '~' inverts the group
            // that opens there ("~((X"). The search for 'X' starts two characters back, clamped at 0.
            var start = index;
            index = Math.Max(0, index - 2);
            var isInverted = (start > 0 && condition[start - 1] == NotToken)
                || (start > 1 && condition[start - 2] == NotToken && condition[start - 1] != GroupStartToken);

            // For "(X1.N2.D3.T4.E2555)" from 0, index becomes 2 and network "1" ends at the ".N"
            // at 3. Each += 2 then skips a two-character marker, giving node "2", device "3", type
            // 4 and status text "2555", and the final += 1 leaves index at 19, just past ')'.
            index = condition.IndexOf(ConditionContentStartToken, index) + 1;
            var network = ParseInt(ParseConditionProperty(condition, ".N", ref index));

            index += 2;
            var node = ParseConditionProperty(condition, ".D", ref index);

            index += 2;
            var device = ParseConditionProperty(condition, ".T", ref index);

            index += 2;
            var deviceType = ParseInt(ParseConditionProperty(condition, ".E", ref index));

            index += 2;
            var status = ParseConditionProperty(condition, ConditionEndToken.ToString(), ref index);
            var isOffnormal = status.Substring(0, 3) == "255";
            // A "255" prefix sets IsOffnormal and the rest, here 5, is the status; "000*" yields a
            // null status, and status text shorter than three characters throws.
            var value = ParseInt(status.Substring(3));

            index += 1;
            return new NetLogicCondition
            {
                IsInverted      = isInverted,
                Network         = network,
                Node            = node,
                Device          = device,
                IsOffnormal     = isOffnormal,
                Status          = value,
                DeviceType      = deviceType
            };
        }

        private static string ParseConditionProperty(string condition, string nextToken, ref int index)
        {
            // Ordinal search from index for the next marker; the text in between is the field, a
            // lone "*" becomes null, and index is left on the marker rather than past it.
            var nextSplitIndex = condition.IndexOf(nextToken, index, StringComparison.Ordinal);
            if (nextSplitIndex == -1)
                throw new Exception("An error occurred parsing the NetLogic condition");

            var item = condition.Substring(index, nextSplitIndex - index);
            index = nextSplitIndex;
            return item == AnyToken.ToString() ? null : item;
        }

        private static int? ParseInt(string symbol)
        {
            // Non-numeric text, including "*" or null, gives null instead of throwing.
            return int.TryParse(symbol, NumberStyles.Integer, CultureInfo.InvariantCulture, out int tempOut)
                ? tempOut
                : (int?)null;
        }

        /// <summary>
        /// For a+b-c, a creates a collection as the container's Content, pushes it and starts op1
        /// with Left a; '+' marks op1 And; b becomes op1's Right and op2's Left; '-' marks op2 Or;
        /// c, with nothing after it, becomes op2's Right and pops the collection. A lone condition
        /// is set straight as the container's Content.
        /// </summary>
        private static void AddCondition(Stack<ILogicComputable> containerStack, ILogicCondition condition, bool hasNextOperation)
        {
            var operationCollection = containerStack.Peek() as LogicOperationCollection;

            if (hasNextOperation)
            {
                if (operationCollection == null)
                {
                    operationCollection = new LogicOperationCollection();
                    ((ILogicComputableContentContainer)containerStack.Peek()).Content = operationCollection;
                    containerStack.Push(operationCollection);
                }
                else
                {
                    operationCollection.Last().RightCondition = condition;
                }

                operationCollection.Add(new LogicOperation { LeftCondition = condition });
            }
            else
            {
                if (operationCollection != null)
                {
                    containerStack.Pop();
                    operationCollection.Last().RightCondition = condition;
                }
                else
                {
                    ((ILogicComputableContentContainer)containerStack.Peek()).Content = condition;
                }
            }
        }
    }
}

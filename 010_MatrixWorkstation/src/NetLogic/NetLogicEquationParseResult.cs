/*
 * Holds the result of parsing an equation string, the built LogicEquation and the conditions
 * found; Error pairs a null equation with an empty condition list.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicEquationParseResult
    {
        public NetLogicEquationParseResult(LogicEquation equation, IEnumerable<NetLogicCondition> conditions)
        {
            Equation        = equation;
            Conditions      = conditions;
        }

        public LogicEquation Equation { get; }

        public IEnumerable<NetLogicCondition> Conditions { get; }

        public static NetLogicEquationParseResult Error => new NetLogicEquationParseResult(null, new NetLogicCondition[0]);
    }
}

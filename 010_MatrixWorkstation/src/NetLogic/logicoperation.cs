/*
 * One link of a condition chain: two conditions joined by an operator; it evaluates nothing
 * itself.
 */
namespace Matrix.Workstation.NetLogic
{
    internal sealed class LogicOperation : ILogicOperation
    {
        public ILogicCondition LeftCondition { get; set; }

        public LogicOperator Operator { get; set; }

        public ILogicCondition RightCondition { get; set; }
    }
}

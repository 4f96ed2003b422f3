/*
 * Base for leaf conditions: an overridable inversion flag plus an abstract Evaluate.
 */
namespace Matrix.Workstation.NetLogic
{
    internal abstract class LogicCondition : ILogicCondition
    {
        public virtual bool IsInverted { get; set; }

        public abstract bool Evaluate();
    }
}

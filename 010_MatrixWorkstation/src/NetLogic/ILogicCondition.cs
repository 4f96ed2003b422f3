/*
 * A computable logic condition that also reports whether it is inverted.
 */
namespace Matrix.Workstation.NetLogic
{
    internal interface ILogicCondition : ILogicComputable
    {
        bool IsInverted { get; }
    }
}

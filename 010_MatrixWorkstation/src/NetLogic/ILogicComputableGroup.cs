namespace Matrix.Workstation.NetLogic
{
    /// <summary>
    ///     Defines the contract for a bracketed, optionally inverted, group of logic content.
    /// </summary>
    internal interface ILogicComputableGroup : ILogicCondition, ILogicComputableContentContainer
    {
    }
}

namespace Matrix.Workstation.NetLogic
{
    /// <summary>
    ///     Defines the contract for an NFN Logic Operation.
    /// </summary>
    internal interface ILogicOperation
    {
        ILogicCondition LeftCondition { get; set; }
        LogicOperator Operator { get; set; }
        ILogicCondition RightCondition { get; set; }
    }
}

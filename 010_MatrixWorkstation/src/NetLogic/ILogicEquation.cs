namespace Matrix.Workstation.NetLogic
{
    /// <summary>
    ///     Defines the contract for an NFN Logic equation: the root that holds the logic content.
    /// </summary>
    internal interface ILogicEquation : ILogicComputable, ILogicComputableContentContainer
    {
    }
}

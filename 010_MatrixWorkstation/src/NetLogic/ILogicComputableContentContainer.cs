namespace Matrix.Workstation.NetLogic
{
    /// <summary>
    ///     Defines the contract for objects that contains other logic computable contents.
    /// </summary>
    internal interface ILogicComputableContentContainer
    {
        ILogicComputable Content { get; set; }
    }
}

namespace Matrix.Workstation.NetLogic
{
    /// <summary>
    ///     Represents the two available logic operators that combines two logic conditions.
    /// </summary>
    public enum LogicOperator
    {
        And,
        Or
    }
}

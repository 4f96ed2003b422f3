namespace Matrix.Workstation.NetLogic;

/// <summary>
/// A network logic command is something that is executed when an equation's outputs are triggered.
/// </summary>
internal sealed class NetLogicCommand
{
    /// <summary>
    /// The action is the command id that is later passed to the executor.
    /// </summary>
    public NetLogicCommand(string name, int action, IDevice target)
    {
        Name = name;
        Action = action;
        Target = target;
    }

    public string Name { get; }

    public int Action { get; }

    public IDevice Target { get; }
}

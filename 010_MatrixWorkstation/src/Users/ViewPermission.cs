namespace Matrix.Workstation.Users
{
    /// <summary>
    /// A pane's view permission as the files of the Users namespace name it (the control-profiles pane,
    /// NetLogic's permission): a <see cref="Workstation.ViewPermission"/>.
    /// </summary>
    internal abstract class ViewPermission : Workstation.ViewPermission
    {
    }
}

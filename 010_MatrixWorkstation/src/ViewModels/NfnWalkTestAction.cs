namespace Matrix.Workstation.ViewModels
{
    /// <summary>
    /// The walk-test command whose answer is being handled.
    /// </summary>
    internal enum NfnWalkTestAction
    {
        Start,
        Next,
        Stop
    }
}

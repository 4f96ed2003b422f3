namespace Matrix.Common
{
    /// <summary>
    /// The network types (the application type a network stores) that the suite names; the
    /// suite's own numbers, after the kernel's application types.
    /// </summary>
    public enum NetworkTypes
    {
        SmokeControl = 17
    }
}

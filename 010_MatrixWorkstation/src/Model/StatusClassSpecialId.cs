namespace Matrix.Workstation
{
    /// <summary>
    /// The status classes of fixed number: Normal, of a device in no off-normal state.
    /// </summary>
    public enum StatusClassSpecialId
    {
        Normal = 0
    }
}

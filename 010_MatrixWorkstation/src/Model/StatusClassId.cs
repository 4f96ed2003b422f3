namespace Matrix.Workstation
{
    /// <summary>
    /// The status classes that the workstation treats apart (StatusClass.Id). The source fixes no
    /// numbers: these are the suite's own.
    /// </summary>
    public enum StatusClassId
    {
        AdvisePanel = 6,
        MstStyleTrouble = 8,
        LastScreen = 12
    }
}

namespace Matrix.Common.SoftwareLicensing
{
    /// <summary>
    /// A licensed feature as the License Manager lists it, by its text.
    /// </summary>
    public interface IDisplayFeature
    {
    }
}

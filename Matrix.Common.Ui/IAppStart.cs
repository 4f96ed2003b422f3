namespace Matrix.Common.Ui
{
    /// <summary>
    /// A program that AppLoader starts: Start opens its first window once the application runs.
    /// </summary>
    public interface IAppStart
    {
        void Start();
    }
}

namespace Matrix.Common
{
    /// <summary>Makes a new object each time it is asked.</summary>
    public interface IFactory<out T>
    {
        T Create();
    }
}

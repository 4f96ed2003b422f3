namespace Matrix.Common
{
    /// <summary>Tells a long piece of work that it is no longer wanted.</summary>
    public interface ICancelled
    {
        bool IsCancelled { get; }
    }

    /// <summary>A request that is never cancelled.</summary>
    public sealed class EmptyCancelled : ICancelled
    {
        public bool IsCancelled => false;
    }
}

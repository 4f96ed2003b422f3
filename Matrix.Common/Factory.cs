using System;

namespace Matrix.Common
{
    /// <summary>Makes each object with the function it was given.</summary>
    public sealed class Factory<T> : IFactory<T>
    {
        private readonly Func<T> create;

        public Factory(Func<T> create)
        {
            this.create = create;
        }

        public T Create() => create();
    }
}

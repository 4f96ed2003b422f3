using System;

namespace Matrix.Common
{
    /// <summary>
    /// A part of a program that its module catalog initializes at start, in order, and disposes at
    /// the end, in reverse order.
    /// </summary>
    public interface IModule : IDisposable
    {
        void Initialize();
    }
}

using System;

namespace Matrix.Common
{
    /// <summary>
    /// Stops a program's start. Its message, when it has one, tells the user why; without one the
    /// user has already been told.
    /// </summary>
    public sealed class AppStartException : Exception
    {
        public AppStartException()
            : base(string.Empty)
        {
        }

        public AppStartException(string message)
            : base(message)
        {
        }
    }
}

/*
 * A sealed CommException created only in this assembly, with either a given inner exception or a
 * default one.
 */
namespace VelriVia 
{
    using System;

    sealed public class CommNoDataException : CommException
    {
        internal CommNoDataException(string message, Exception innerException) : base(message, innerException)
        {}

        /// <summary>
        /// With no cause passed in, the inner exception is taken from
        /// Localization.LastExceptionHolder.LastException.
        /// </summary>
        internal CommNoDataException(string message) : base(message, Localization.LastExceptionHolder.LastException)
        {}

        private CommNoDataException() {}
    }
}

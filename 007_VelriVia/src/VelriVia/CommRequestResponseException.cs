/*
 * A sealed CommException that only this assembly creates, always from a message and an inner
 * exception.
 */
namespace VelriVia 
{
    using System;

    sealed public class CommRequestResponseException : CommException
    {
        internal CommRequestResponseException(string message, Exception innerException) : base(message, innerException)
        {}

        private CommRequestResponseException() {}
    }
}

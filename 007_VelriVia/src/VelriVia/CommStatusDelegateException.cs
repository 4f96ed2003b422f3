/*
 * A sealed CommException that only this assembly creates, always from a message and an inner
 * exception.
 */
namespace VelriVia 
{
    using System;

    sealed public class CommStatusDelegateException : CommException
    {
        internal CommStatusDelegateException(string message, Exception innerException) : base(message, innerException)
        {}

        private CommStatusDelegateException() {}
    }
}

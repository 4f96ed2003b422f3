/*
 * A sealed CommException built inside this assembly from a message and inner exception.
 */
namespace VelriVia
{
    using System;

    sealed public class ExternalCommException : CommException
    {
        internal ExternalCommException(string message, Exception innerException) : base(message, innerException) {}

        private ExternalCommException() {}
    }
}

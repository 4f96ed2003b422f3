/*
 * Derives directly from Exception rather than CommException; outside code may create it with a
 * message.
 */
namespace VelriVia 
{
    using System;

    sealed public class InvalidParameterException : Exception
    {
        internal InvalidParameterException() {}
        
        public InvalidParameterException(string message) : base(message)
        {
        }
    }
}

/*
 * Derives straight from Exception rather than CommException; any code may create it with a
 * message.
 */
namespace VelriVia 
{
    using System;

    sealed public class UsageException : Exception
    {
        internal UsageException() {}
        
        public UsageException(string message) : base(message)
        {
        }
    }
}

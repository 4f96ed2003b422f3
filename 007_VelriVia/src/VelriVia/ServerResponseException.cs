/*
 * A sealed CommException built inside this assembly from a message, optionally with an integer
 * status code passed to the base and an inner cause, plus a settable retry flag.
 */
namespace VelriVia 
{
    using System;

    sealed public class ServerResponseException : CommException
    {
        private bool _fRetryable;
        
        internal ServerResponseException(int statusCode, string message, Exception innerException) : base(statusCode, message, innerException)
        {}

        internal ServerResponseException(string message, Exception innerException) : base(message, innerException)
        {}

        internal ServerResponseException(int statusCode, string message) : base(statusCode, message)
        {}

        internal ServerResponseException(string message) : base(message)
        {}
        
        private ServerResponseException() {}

        /// <summary>
        /// No constructor sets this flag, so it stays false until a handler assigns it.
        /// </summary>
        public bool Retryable { get { return(_fRetryable); } set { _fRetryable = value; } }
    }
}

/*
 * A sealed CommException that this assembly builds from a message plus the inner exception that
 * caused it.
 */
namespace VelriVia 
{
    using System;

    sealed public class CommFileUploadException : CommException
    {
        internal CommFileUploadException(string message, Exception innerException) : base(message, innerException)
        {}

        private CommFileUploadException() {}
    }
}

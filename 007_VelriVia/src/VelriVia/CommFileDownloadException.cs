/*
 * A sealed CommException that this assembly builds from a message plus the inner exception that
 * caused it.
 */
namespace VelriVia 
{
    using System;

    sealed public class CommFileDownloadException : CommException
    {
        internal CommFileDownloadException(string message, Exception innerException) : base(message, innerException)
        {}

        private CommFileDownloadException() {}
    }
}

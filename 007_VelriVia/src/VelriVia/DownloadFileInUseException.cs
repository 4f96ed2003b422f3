/*
 * A sealed CommException that this assembly can create from a message alone, or from a message
 * together with an inner exception.
 */
namespace VelriVia 
{
    using System;

    sealed public class DownloadFileInUseException : CommException
    {
        private DownloadFileInUseException(){}

        internal DownloadFileInUseException(string message) : base(message)
        {
        }

        internal DownloadFileInUseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

/*
 * A sealed CommException carrying only a message, constructed inside this assembly alone.
 */
namespace VelriVia 
{
    sealed public class FileDownloadCorruptException : CommException
    {
        private FileDownloadCorruptException(){}

        internal FileDownloadCorruptException(string message) : base(message)
        {
        }
    }
}

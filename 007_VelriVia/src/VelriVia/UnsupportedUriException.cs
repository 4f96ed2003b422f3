/*
 * A sealed CommException with only a message, created solely inside this assembly.
 */
namespace VelriVia 
{
    sealed public class UnsupportedUriException : CommException
    {
        internal UnsupportedUriException(string message) : base(message) {}

        private UnsupportedUriException() {}
    }
}

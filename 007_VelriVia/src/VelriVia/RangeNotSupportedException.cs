/*
 * A sealed CommException with only a message, created solely inside this assembly.
 */
namespace VelriVia 
{
    sealed public class RangeNotSupportedException : CommException
    {
        internal RangeNotSupportedException(string message) : base(message) {}

        private RangeNotSupportedException() {}
    }
}

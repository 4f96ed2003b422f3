/*
 * A sealed CommException with only a message, created solely inside this assembly.
 */
namespace VelriVia 
{
    sealed public class InvalidRangeException : CommException
    {
        internal InvalidRangeException(string message) : base(message) {}
      
        private InvalidRangeException() {}
    }
}

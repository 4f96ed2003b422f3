/*
 * A sealed CommException holding just a message; only this assembly constructs it.
 */
namespace VelriVia 
{
    sealed public class CommBusyException : CommException
    {
        internal CommBusyException(string message) : base(message)
        {}

        private CommBusyException() {}
    }
}

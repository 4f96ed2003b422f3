using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Matrix.Tests.Workstation
{
    internal static class PartlyBuilt
    {
        // Under Mono a constructor that calls SubscribeUi stops there (Rx's ObserveOnDispatcher needs a WindowsBase constructor
        // that Mono lacks): it is run on an uninitialized instance, which keeps what it set and subscribed before that call.
        public static T Create<T>(params object[] args)
        {
            var o = FormatterServices.GetUninitializedObject(typeof(T));
            try { typeof(T).GetConstructors().Single().Invoke(o, args); }
            catch (TargetInvocationException) { }
            return (T)o;
        }
    }
}

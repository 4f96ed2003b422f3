using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Matrix.Tests.Workstation
{
    // Under Mono a constructor that calls SubscribeUi stops there (Rx's ObserveOnDispatcher needs a WindowsBase constructor
    // that Mono lacks): it is run on an uninitialized instance, which keeps what it set and subscribed before that call.
    internal static class WithoutUiThread
    {
        public static T Create<T>(params object[] args)
        {
            var o = FormatterServices.GetUninitializedObject(typeof(T));
            try { typeof(T).GetConstructors().Single().Invoke(o, args); }
            catch (TargetInvocationException) { }
            return (T)o;
        }

        // A private member as the UI thread's subscription would reach it.
        public static void Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }
}

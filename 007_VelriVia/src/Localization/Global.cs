namespace Localization {
    /// <summary>
    /// Turns the far end of a connected TcpClient into text. Both methods throw only for a null
    /// client. Any failure while reading the endpoint is caught, and the caller gets an empty
    /// string.
    /// </summary>
    internal static class RemoteEndpointInfo {
        /// <summary>
        /// Reads client.Client, the underlying Socket, then its RemoteEndPoint, and casts that to
        /// IPEndPoint through IPEndPointCast. A disposed or unconnected socket, a null endpoint or
        /// an endpoint of another type all end in the empty catch, so the method returns "".
        /// </summary>
        internal static string GetRemoteAddress(System.Net.Sockets.TcpClient client) {
            if (client == null) {
                // The parameter name for the exception comes from ResourceKeyMap by integer key.
                // GetRemotePort uses the same key.
                throw new System.ArgumentNullException(ResourceKeyMap.GetString(62546));
            }
            // This empty default is what survives when anything in the try block throws, so
            // callers must read "" as "address unknown" rather than wait for an exception.
            string result = "";
            try {
                // IPAddress.ToString gives dotted text for IPv4 and the colon-separated form for
                // IPv6. It does not include the port.
                result = IPEndPointCast.CastToIPEndPoint(client.Client.RemoteEndPoint).Address.ToString();
            }
            catch {
            }
            return result;
        }

        /// <summary>
        /// Uses the same lookup-and-swallow pattern as GetRemoteAddress but takes the Port of the
        /// IPEndPoint. Failures again yield "".
        /// </summary>
        internal static string GetRemotePort(System.Net.Sockets.TcpClient client) {
            if (client == null) {
                throw new System.ArgumentNullException(ResourceKeyMap.GetString(62546));
            }
            // Stays empty if the cast, the null endpoint or the socket access throws below.
            string result = "";
            try {
                int port = IPEndPointCast.CastToIPEndPoint(client.Client.RemoteEndPoint).Port;
                // Invariant culture keeps the text independent of the thread's culture. A port of
                // 8080 becomes "8080", and ports range from 0 to 65535, so no sign ever appears.
                result = port.ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
            }
            catch {
            }
            return result;
        }
    }

    internal sealed class DelegateTypeAccess {
        /// <summary>
        /// Returns the runtime handle of MulticastDelegate. Type.GetTypeFromHandle turns it back
        /// into a Type when needed.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandle() {
            return typeof(System.MulticastDelegate).TypeHandle;
        }
    }

    internal sealed class VersionComparer {
        /// <summary>
        /// Version's == operator compares Major, Minor, Build and Revision. Two nulls count as
        /// equal, and exactly one null counts as unequal.
        /// </summary>
        internal static bool IsEqual(System.Version value, System.Version other) {
            return value == other;
        }
    }

    internal sealed class OpaqueHandleCast {
        /// <summary>
        /// `as` yields null for a null value or one of another type instead of throwing, so callers
        /// must check the result. Every TryCast* method here behaves the same way, while the Cast*
        /// methods use a direct cast.
        /// </summary>
        internal static OpaqueHandle2 TryCastOpaqueHandle(object value) {
            return value as OpaqueHandle2;
        }
    }

    internal sealed class TypeArrayFactory {
        /// <summary>
        /// New elements are all null. Length 0 gives an empty array, and a negative length throws
        /// OverflowException.
        /// </summary>
        internal static System.Type[] CreateTypeArray(int length) {
            return new System.Type[length];
        }
    }

    internal sealed class CommExceptionCast {
        /// <summary>
        /// Returns null unless the value is a VelriVia.CommException or a subclass of it.
        /// </summary>
        internal static VelriVia.CommException TryCastCommException(object value) {
            return value as VelriVia.CommException;
        }
    }

    internal sealed class TaskStatusDelegateCast {
        /// <summary>
        /// A direct cast lets null through unchanged but throws InvalidCastException for any object
        /// that is not a TaskStatusDelegate.
        /// </summary>
        internal static VelriVia.TaskStatusDelegate CastToTaskStatusDelegate(object value) {
            return (VelriVia.TaskStatusDelegate)value;
        }
    }

    internal sealed class UintArrayFactory {
        /// <summary>
        /// Elements start at zero.
        /// </summary>
        internal static uint[] CreateUintArray(int length) {
            return new uint[length];
        }
    }

    internal sealed class HttpWebResponseHolder {
        /// <summary>
        /// A plain static field with no locking here, so every reader sees whichever response was
        /// stored last from any thread.
        /// </summary>
        internal static System.Net.HttpWebResponse LastHttpResponse;
    }

    internal sealed class SessionHolder {
        /// <summary>
        /// Process-wide slot for the current SessionInfo. It stays null until something assigns it.
        /// </summary>
        internal static Localization.SessionInfo CurrentSession;
    }

    internal sealed class ServerResponseExceptionCast {
        /// <summary>
        /// Throws InvalidCastException for a non-null value of any other type.
        /// ServerResponseExceptionTryCast is the null-returning counterpart.
        /// </summary>
        internal static VelriVia.ServerResponseException CastToServerResponseException(object value) {
            return (VelriVia.ServerResponseException)value;
        }
    }

    internal sealed class SharedStateHolder {
        /// <summary>
        /// Holds any object, so readers must cast it back to the type they expect.
        /// </summary>
        internal static object SharedState;
    }

    internal sealed class CertificateHolder {
        /// <summary>
        /// Shared collection of X509Certificate2 client certificates. Whoever assigns it decides
        /// its contents.
        /// </summary>
        internal static System.Security.Cryptography.X509Certificates.X509Certificate2Collection ClientCertificates;
    }

    internal sealed class StringConcatenator {
        /// <summary>
        /// C# string + treats a null operand as empty, so two nulls give "" and never null.
        /// </summary>
        internal static string Concatenate(string value, string other) {
            return value + other;
        }
    }

    internal sealed class WebProxyCast {
        /// <summary>
        /// Throws for an IWebProxy that is not a WebProxy. WebProxyTryCast returns null in that
        /// case.
        /// </summary>
        internal static System.Net.WebProxy CastToWebProxy(object value) {
            return (System.Net.WebProxy)value;
        }
    }

    internal sealed class ReflectedTypeHolder {
        /// <summary>
        /// Static slot for a System.Type, null until assigned.
        /// </summary>
        internal static System.Type ReflectedType;
    }

    internal sealed class RequestContextCast {
        /// <summary>
        /// Targets RequestContext2, a different type from the RequestContext handled by
        /// ServerSessionCast.
        /// </summary>
        internal static RequestContext2 TryCastRequestContext(object value) {
            return value as RequestContext2;
        }
    }

    internal sealed class OpCodesTypeAccess {
        /// <summary>
        /// Runtime handle of System.Reflection.Emit.OpCodes, whose static fields describe each IL
        /// opcode.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandle() {
            return typeof(System.Reflection.Emit.OpCodes).TypeHandle;
        }
    }

    internal sealed class NullableLongReset {
        /// <summary>
        /// Because the argument is passed by ref, the caller's own variable becomes null and its
        /// HasValue turns false.
        /// </summary>
        internal static void ResetNullableLong(ref long? value) {
            value = default(long?);
        }
    }

    internal sealed class ConstructorInfoCast {
        /// <summary>
        /// Returns null for other MemberInfo kinds such as MethodInfo.
        /// </summary>
        internal static System.Reflection.ConstructorInfo TryCastConstructorInfo(object value) {
            return value as System.Reflection.ConstructorInfo;
        }
    }

    internal sealed class HttpWebRequestHolder {
        /// <summary>
        /// Static slot for the HttpWebRequest currently in use, shared by every caller.
        /// </summary>
        internal static System.Net.HttpWebRequest ActiveRequest;
    }

    internal sealed class ProgressInfoCast {
        /// <summary>
        /// Returns null unless the value is a ProgressInfo.
        /// </summary>
        internal static ProgressInfo TryCastProgressInfo(object value) {
            return value as ProgressInfo;
        }
    }

    internal sealed class FtpWebResponseHolder {
        /// <summary>
        /// Static slot for the most recent FtpWebResponse.
        /// </summary>
        internal static System.Net.FtpWebResponse LastFtpResponse;
    }

    internal sealed class HttpWebResponseCast {
        /// <summary>
        /// Direct cast. A plain WebResponse from a non-HTTP request throws InvalidCastException
        /// here.
        /// </summary>
        internal static System.Net.HttpWebResponse CastToHttpWebResponse(object value) {
            return (System.Net.HttpWebResponse)value;
        }
    }

    internal sealed class IPEndPointCast {
        /// <summary>
        /// RemoteEndpointInfo relies on this cast. Another EndPoint subtype throws
        /// InvalidCastException, and a null endpoint passes through and then fails on .Address or
        /// .Port. Both outcomes are caught there.
        /// </summary>
        internal static System.Net.IPEndPoint CastToIPEndPoint(object value) {
            return (System.Net.IPEndPoint)value;
        }
    }

    internal sealed class StringComparer {
        /// <summary>
        /// String != compares ordinally and case-sensitively. For example, "A" and "a" differ, and
        /// null versus null gives false.
        /// </summary>
        internal static bool IsNotEqual(string value, string other) {
            return value != other;
        }
    }

    internal sealed class WebResponseCast {
        /// <summary>
        /// Throws for non-null values that are not WebResponse.
        /// </summary>
        internal static System.Net.WebResponse CastToWebResponse(object value) {
            return (System.Net.WebResponse)value;
        }
    }

    internal sealed class ServerSessionCast {
        /// <summary>
        /// Targets RequestContext, not RequestContext2, and returns null on a type mismatch.
        /// </summary>
        internal static RequestContext TryCastServerSession(object value) {
            return value as RequestContext;
        }
    }

    internal sealed class DllNotFoundCast {
        /// <summary>
        /// Returns null unless the value is a DllNotFoundException, so callers can tell a missing
        /// native library apart from other exceptions.
        /// </summary>
        internal static System.DllNotFoundException TryCastDllNotFound(object value) {
            return value as System.DllNotFoundException;
        }
    }

    internal sealed class ErrorDetailsHolder {
        /// <summary>
        /// Static slot for the latest ErrorDetails instance.
        /// </summary>
        internal static ErrorDetails CurrentError;
    }

    internal sealed class PendingMessageHolder {
        /// <summary>
        /// Holds one string at a time, so a new assignment replaces the previous message.
        /// </summary>
        internal static string PendingMessage;
    }

    internal sealed class UploadFailureCast {
        /// <summary>
        /// Returns null unless the value is a VelriVia.UploadFailureException.
        /// </summary>
        internal static VelriVia.UploadFailureException TryCastUploadFailure(object value) {
            return value as VelriVia.UploadFailureException;
        }
    }

    internal sealed class DateTimeComparer {
        /// <summary>
        /// DateTime &lt; compares Ticks only and ignores Kind. A UTC value and a local value with
        /// equal ticks are therefore not earlier than each other.
        /// </summary>
        internal static bool IsEarlier(System.DateTime value, System.DateTime other) {
            return value < other;
        }
    }

    internal sealed class ServerSessionCast2 {
        /// <summary>
        /// The throwing counterpart of ServerSessionCast, with the same target type RequestContext.
        /// </summary>
        internal static RequestContext CastToServerSession(object value) {
            return (RequestContext)value;
        }
    }

    internal sealed class ClientOptionsCast {
        /// <summary>
        /// Throws InvalidCastException on a type mismatch. ClientOptionsTryCast returns null
        /// instead.
        /// </summary>
        internal static ClientOptions CastToClientOptions(object value) {
            return (ClientOptions)value;
        }
    }

    internal sealed class AddressFamilyTypeAccess {
        /// <summary>
        /// Handle of the AddressFamily enum, the type of IPAddress.AddressFamily.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandle() {
            return typeof(System.Net.Sockets.AddressFamily).TypeHandle;
        }
    }

    internal sealed class WebExceptionCast {
        /// <summary>
        /// Direct cast. Use it only where the exception is known to be a WebException.
        /// </summary>
        internal static System.Net.WebException CastToWebException(object value) {
            return (System.Net.WebException)value;
        }
    }

    internal sealed class ServerSessionHolder {
        /// <summary>
        /// Static slot for the RequestContext in use, shared by every caller.
        /// </summary>
        internal static RequestContext ActiveServerSession;
    }

    internal sealed class FtpWebResponseTryCast {
        /// <summary>
        /// Returns null when the response came from HTTP or another non-FTP request.
        /// </summary>
        internal static System.Net.FtpWebResponse TryCastFtpWebResponse(object value) {
            return value as System.Net.FtpWebResponse;
        }
    }

    internal sealed class ErrorCodeTypeAccess {
        internal static System.RuntimeTypeHandle GetTypeHandle() {
            // Handle of the VelriVia.ErrorCode enum type.
            return typeof(VelriVia.ErrorCode).TypeHandle;
        }
    }

    internal sealed class ClientConfigTypeAccess {
        internal static System.RuntimeTypeHandle GetTypeHandle() {
            // The handle returned is the one for ResourceStrings.
            return typeof(ResourceStrings).TypeHandle;
        }
    }

    internal sealed class WebRequestTryCast {
        /// <summary>
        /// Returns null for anything that is not a WebRequest.
        /// </summary>
        internal static System.Net.WebRequest TryCastWebRequest(object value) {
            return value as System.Net.WebRequest;
        }
    }

    internal sealed class ProxyClientHolder {
        /// <summary>
        /// Static slot for a Starksoft IProxyClient, the proxy-tunnelling client from that library.
        /// </summary>
        internal static Starksoft.Net.Proxy.IProxyClient ProxyClient;
    }

    internal sealed class MethodBaseCast {
        /// <summary>
        /// Throws for non-null values that are neither MethodInfo nor ConstructorInfo nor another
        /// MethodBase.
        /// </summary>
        internal static System.Reflection.MethodBase CastToMethodBase(object value) {
            return (System.Reflection.MethodBase)value;
        }
    }

    internal sealed class DisposableCast {
        /// <summary>
        /// Throws for objects that do not implement IDisposable. DisposableTryCast returns null
        /// instead.
        /// </summary>
        internal static System.IDisposable CastToDisposable(object value) {
            return (System.IDisposable)value;
        }
    }

    internal sealed class TcpClientCast {
        /// <summary>
        /// Direct cast. Its result can be handed to RemoteEndpointInfo.
        /// </summary>
        internal static System.Net.Sockets.TcpClient CastToTcpClient(object value) {
            return (System.Net.Sockets.TcpClient)value;
        }
    }

    internal sealed class WebProxyTryCast {
        /// <summary>
        /// Returns null for other IWebProxy implementations.
        /// </summary>
        internal static System.Net.WebProxy TryCastWebProxy(object value) {
            return value as System.Net.WebProxy;
        }
    }

    internal sealed class ByteArrayLength {
        /// <summary>
        /// Array lengths are never negative, so the conversion keeps the value unchanged, for
        /// example 16 stays 16. A null array throws NullReferenceException.
        /// </summary>
        internal static nuint GetByteLength(byte[] value) {
            return (nuint)value.Length;
        }
    }

    internal sealed class DownloadFailureTryCast {
        /// <summary>
        /// Returns null unless the value is a VelriVia.DownloadFailureException.
        /// </summary>
        internal static VelriVia.DownloadFailureException TryCastDownloadFailure(object value) {
            return value as VelriVia.DownloadFailureException;
        }
    }

    internal sealed class CredentialsHolder {
        /// <summary>
        /// Shared credentials object. It can be a single NetworkCredential or any other
        /// ICredentials.
        /// </summary>
        internal static System.Net.ICredentials NetworkCredentials;
    }

    internal sealed class ClientOptionsTryCast {
        /// <summary>
        /// Returns null on a type mismatch instead of throwing.
        /// </summary>
        internal static ClientOptions TryCastClientOptions(object value) {
            return value as ClientOptions;
        }
    }

    internal sealed class StringArrayFactory {
        /// <summary>
        /// Elements start as null.
        /// </summary>
        internal static string[] CreateStringArray(int length) {
            return new string[length];
        }
    }

    internal sealed class StringArrayLength {
        /// <summary>
        /// Gives the same conversion as GetByteLength, for string arrays.
        /// </summary>
        internal static nuint GetLength(string[] value) {
            return (nuint)value.Length;
        }
    }

    internal sealed class ObjectConcatenator {
        /// <summary>
        /// string.Concat(object, object) turns null into empty text and calls ToString on
        /// everything else. For example, "id=" and 5 give "id=5".
        /// </summary>
        internal static string ConcatenateObjects(object value, object other) {
            return string.Concat(value, other);
        }
    }

    internal sealed class ResultItemArrayLength {
        /// <summary>
        /// Reads the length of an ErrorTextAttribute array, converted to nuint.
        /// </summary>
        internal static nuint GetLength(Localization.ErrorTextAttribute[] value) {
            return (nuint)value.Length;
        }
    }

    internal sealed class ResultItemTypeAccess {
        /// <summary>
        /// Handle of ErrorTextAttribute.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandle() {
            return typeof(Localization.ErrorTextAttribute).TypeHandle;
        }
    }

    internal sealed class StreamTryCast {
        /// <summary>
        /// Returns null for non-stream values.
        /// </summary>
        internal static System.IO.Stream TryCastStream(object value) {
            return value as System.IO.Stream;
        }
    }

    internal sealed class ObjectConcatenatorThree {
        /// <summary>
        /// Uses the same null-as-empty rule with three operands. For example, "a", null and 2 give
        /// "a2".
        /// </summary>
        internal static string ConcatenateThree(object value, object second, object third) {
            return string.Concat(value, second, third);
        }
    }

    internal sealed class BackgroundWorkerHolder {
        /// <summary>
        /// Static slot for a shared BackgroundWorker.
        /// </summary>
        internal static System.ComponentModel.BackgroundWorker Worker;
    }

    internal sealed class UploadExceptionTryCast {
        /// <summary>
        /// Returns null unless the value is a VelriVia.UploadException.
        /// </summary>
        internal static VelriVia.UploadException TryCastUploadException(object value) {
            return value as VelriVia.UploadException;
        }
    }

    internal sealed class MethodInfoCast {
        /// <summary>
        /// Throws for ConstructorInfo, which is a MethodBase but not a MethodInfo.
        /// </summary>
        internal static System.Reflection.MethodInfo CastToMethodInfo(object value) {
            return (System.Reflection.MethodInfo)value;
        }
    }

    internal sealed class WebHeaderCollectionTypeAccess {
        /// <summary>
        /// Handle of WebHeaderCollection.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandle() {
            return typeof(System.Net.WebHeaderCollection).TypeHandle;
        }
    }

    internal sealed class DisposableTryCast {
        /// <summary>
        /// Lets callers dispose an object only when it implements IDisposable, because a null
        /// result means there is nothing to dispose.
        /// </summary>
        internal static System.IDisposable TryCastDisposable(object value) {
            return value as System.IDisposable;
        }
    }

    internal sealed class TypeArrayHolder {
        /// <summary>
        /// Static Type array, null until assigned.
        /// </summary>
        internal static System.Type[] SupportedTypes;
    }

    internal sealed class FtpWebResponseCast {
        /// <summary>
        /// Direct cast that throws on a mismatch.
        /// </summary>
        internal static System.Net.FtpWebResponse CastToFtpWebResponse(object value) {
            return (System.Net.FtpWebResponse)value;
        }
    }

    internal sealed class CompletionSignalHolder {
        /// <summary>
        /// A ManualResetEvent stays signaled after Set until Reset is called, releasing every
        /// waiter, unlike an auto-reset event.
        /// </summary>
        internal static System.Threading.ManualResetEvent CompletionSignal;
    }

    internal sealed class SecurePasswordHolder {
        /// <summary>
        /// Static slot for a SecureString password.
        /// </summary>
        internal static System.Security.SecureString SecurePassword;
    }

    internal sealed class StringEqualityComparer {
        internal static bool IsEqualString(string value, string other) {
            // Ordinal, case-sensitive equality, so null equals null.
            return value == other;
        }
    }

    internal sealed class ObjectArrayFactory {
        /// <summary>
        /// Elements start as null.
        /// </summary>
        internal static object[] CreateObjectArray(int length) {
            return new object[length];
        }
    }

    internal sealed class IOExceptionTryCast {
        /// <summary>
        /// Returns null unless the value is an IOException or one of its subclasses.
        /// </summary>
        internal static System.IO.IOException TryCastIOException(object value) {
            return value as System.IO.IOException;
        }
    }

    internal sealed class BackOfficeErrorCodeTypeAccess {
        /// <summary>
        /// Handle of the VelriVia.BackOfficeErrorCode enum type.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandle() {
            return typeof(VelriVia.BackOfficeErrorCode).TypeHandle;
        }
    }

    internal sealed class FieldInfoArrayLength {
        /// <summary>
        /// Length of a FieldInfo array as nuint. A null array throws.
        /// </summary>
        internal static nuint GetLength(System.Reflection.FieldInfo[] value) {
            return (nuint)value.Length;
        }
    }

    internal sealed class TypeTryCast {
        /// <summary>
        /// Returns null for non-Type values.
        /// </summary>
        internal static System.Type TryCastType(object value) {
            return value as System.Type;
        }
    }

    internal sealed class ObjectTypeAccess {
        /// <summary>
        /// Handle of System.Object.
        /// </summary>
        internal static System.RuntimeTypeHandle GetTypeHandle() {
            return typeof(object).TypeHandle;
        }
    }

    internal sealed class WebResponseTryCast {
        /// <summary>
        /// Returns null for anything that is not a WebResponse.
        /// </summary>
        internal static System.Net.WebResponse TryCastWebResponse(object value) {
            return value as System.Net.WebResponse;
        }
    }

    internal sealed class HttpWebResponseTryCast {
        /// <summary>
        /// Returns null when the response is not HTTP.
        /// </summary>
        internal static System.Net.HttpWebResponse TryCastHttpWebResponse(object value) {
            return value as System.Net.HttpWebResponse;
        }
    }

    internal sealed class TcpClientHolder {
        /// <summary>
        /// Static slot for the TcpClient currently in use.
        /// </summary>
        internal static System.Net.Sockets.TcpClient ActiveClient;
    }

    internal sealed class ResponseDataTryCast {
        /// <summary>
        /// Tries AsyncTaskState and returns null on a mismatch.
        /// </summary>
        internal static AsyncTaskState TryCastResponseData(object value) {
            return value as AsyncTaskState;
        }
    }

    internal sealed class MessageListHolder {
        /// <summary>
        /// A List&lt;string&gt; has no locking of its own.
        /// </summary>
        internal static System.Collections.Generic.List<string> MessageList;
    }

    internal sealed class ServerResponseExceptionTryCast {
        /// <summary>
        /// Null-returning form of ServerResponseExceptionCast.
        /// </summary>
        internal static VelriVia.ServerResponseException TryCastServerResponseException(object value) {
            return value as VelriVia.ServerResponseException;
        }
    }

    internal sealed class FtpWebRequestCast {
        /// <summary>
        /// Throws for non-FTP requests.
        /// </summary>
        internal static System.Net.FtpWebRequest CastToFtpWebRequest(object value) {
            return (System.Net.FtpWebRequest)value;
        }
    }

    internal sealed class HttpWebRequestCast {
        /// <summary>
        /// Throws for non-HTTP requests.
        /// </summary>
        internal static System.Net.HttpWebRequest CastToHttpWebRequest(object value) {
            return (System.Net.HttpWebRequest)value;
        }
    }

    internal sealed class ClientStatusTryCast {
        /// <summary>
        /// Returns null unless the value is a ClientStatus.
        /// </summary>
        internal static ClientStatus TryCastClientStatus(object value) {
            return value as ClientStatus;
        }
    }

    internal sealed class DefaultOptionsHolder {
        /// <summary>
        /// Static ClientOptions slot, null until assigned.
        /// </summary>
        internal static Localization.ClientOptions DefaultOptions;
    }

    internal sealed class ResponseDataCast {
        /// <summary>
        /// Throwing counterpart of ResponseDataTryCast.
        /// </summary>
        internal static AsyncTaskState CastToResponseData(object value) {
            return (AsyncTaskState)value;
        }
    }

    internal sealed class OpCodeArrayFactory {
        /// <summary>
        /// OpCode is a struct, so the elements are default OpCode values, not null.
        /// </summary>
        internal static System.Reflection.Emit.OpCode[] CreateOpCodeArray(int length) {
            return new System.Reflection.Emit.OpCode[length];
        }
    }

    internal sealed class FtpWebRequestTryCast {
        /// <summary>
        /// Returns null for non-FTP requests.
        /// </summary>
        internal static System.Net.FtpWebRequest TryCastFtpWebRequest(object value) {
            return value as System.Net.FtpWebRequest;
        }
    }

    internal sealed class DateTimeSubtractor {
        /// <summary>
        /// Subtracts ticks and ignores Kind. For example, 10:00:30 minus 10:00:00 is 00:00:30, and
        /// swapping the arguments gives a negative span.
        /// </summary>
        internal static System.TimeSpan SubtractDates(System.DateTime value, System.DateTime other) {
            return value - other;
        }
    }

    internal sealed class DateTimeComparerOrEqual {
        /// <summary>
        /// Always returns the opposite of DateTimeComparer.IsEarlier called with the same
        /// arguments.
        /// </summary>
        internal static bool IsNotEarlier(System.DateTime value, System.DateTime other) {
            return value >= other;
        }
    }

    internal sealed class WebRequestCast {
        /// <summary>
        /// Throws for non-null values that are not WebRequest.
        /// </summary>
        internal static System.Net.WebRequest CastToWebRequest(object value) {
            return (System.Net.WebRequest)value;
        }
    }

    internal sealed class HashProviderHolder {
        /// <summary>
        /// Static slot for one MD5 instance, shared by whoever reads it.
        /// </summary>
        internal static System.Security.Cryptography.MD5 HashProvider;
    }

    internal sealed class OpenFileHolder {
        /// <summary>
        /// Static slot for an open FileStream.
        /// </summary>
        internal static System.IO.FileStream OpenFile;
    }

    internal sealed class CharArrayFactory {
        /// <summary>
        /// Elements start as '\0'.
        /// </summary>
        internal static char[] CreateCharArray(int length) {
            return new char[length];
        }
    }

    internal sealed class CurrentStreamHolder {
        /// <summary>
        /// Static slot for the stream currently in use.
        /// </summary>
        internal static System.IO.Stream CurrentStream;
    }

    internal sealed class StringConcatenatorFour {
        /// <summary>
        /// Nulls among the four count as empty. For example, "a", "b", null and "c" give "abc".
        /// </summary>
        internal static string ConcatenateFour(string value, string second, string third, string fourth) {
            return value + second + third + fourth;
        }
    }

    internal sealed class StringArrayConcatenator {
        /// <summary>
        /// Null elements count as empty, but a null array throws ArgumentNullException.
        /// </summary>
        internal static string ConcatenateAll(string[] values) {
            return string.Concat(values);
        }
    }

    internal sealed class EnumCast {
        internal static System.Enum CastToEnum(object value) {
            // Works only on boxed enum values. A boxed int throws InvalidCastException.
            return (System.Enum)value;
        }
    }

    internal sealed class ResultItemArrayCast {
        internal static Localization.ErrorTextAttribute[] CastToResultItemArray(object value) {
            // Direct cast to an ErrorTextAttribute array.
            return (Localization.ErrorTextAttribute[])value;
        }
    }

    internal sealed class FieldInfoTryCast {
        /// <summary>
        /// Returns null for properties, methods and other non-field members.
        /// </summary>
        internal static System.Reflection.FieldInfo TryCastFieldInfo(object value) {
            return value as System.Reflection.FieldInfo;
        }
    }

    internal sealed class ProxyFallbackHolder {
        /// <summary>
        /// Static IWebProxy slot, separate from the WebProxy-typed and Starksoft proxy slots above.
        /// </summary>
        internal static System.Net.IWebProxy ProxyFallback;
    }
}

#region PrivateClassAccessModifier
namespace TorviLor
#endregion
{
    using Localization;

    /// <summary>
    /// Enumeration of error codes returned by Session Manager.
    /// </summary>
    internal enum SessionMgrErrorID : short
    {
        /// <summary>
        /// No error.
        /// </summary>
        EID_SUCCESS = 0,
        /// <summary>
        /// The protocol version requested is not supported.
        /// </summary>
        EID_UNSUPPORTED_PROTOCOL_VERSION = 1,
        /// <summary>
        /// The session type requested is not supported.
        /// </summary>
        EID_UNSUPPORTED_SESSION_TYPE = 2,
        /// <summary>
        /// The session options requested is not supported.
        /// </summary>
        EID_UNSUPPORTED_SESSION_OPTIONS = 3,
        /// <summary>
        /// The session indicated is no longer valid.
        /// </summary>
        EID_BAD_SESSION = 4,
        /// <summary>
        /// An underlying failure occurred while negotiating the session.
        /// </summary>
        EID_FAILURE = 5,
        /// <summary>
        /// The session has been compromised.
        /// </summary>
        EID_TAMPER_DETECTED = 6
    } // enum SessionMgrErrorID

    /// <summary>
    /// Provides constants for the different errors which can be returned by
    /// the service.
    /// </summary>
    internal enum SvcErrorID : ushort
    {
        /// <summary> 
        /// No error.
        /// </summary>
        [ErrorText("Success")]
        SVCEID_SUCCESS = 0,

        /// <summary> 
        /// General failure.
        /// </summary>
        [ErrorText("Failure")]
        SVCEID_FAILURE = 1,

        /// <summary>
        /// The protocol is badly formed.
        /// </summary>
        [ErrorText("Badly formed protocol")]
        SVCEID_BADLY_FORMED_PROTOCOL = 2,

        /// <summary>
        /// The argument has an unexpected type.
        /// </summary>
        [ErrorText("Unexpected type")]
        SVCEID_UNEXPECTED_TYPE = 3,

        /// <summary>
        /// The argument had an unexpected length.
        /// </summary>
        [ErrorText("Bad type length")]
        SVCEID_BAD_TYPE_LENGTH = 4,

        /// <summary>
        /// The message has an unknown function identifier.
        /// </summary>
        [ErrorText("Unknown function identifier")]
        SVCEID_UNKNOWN_FUNCTION_IDENTIFIER = 5,

        /// <summary>
        /// Bad returned handle
        /// </summary>
        [ErrorText("Unknown handle")]
        SVCEID_UNKNOWN_HANDLE = 6,

        /// <summary>
        /// Wrong type of handle
        /// </summary>
        [ErrorText("Handle type mismatch")]
        SVCEID_HANDLE_TYPE_MISMATCH = 7,

        /// <summary>
        /// Internal handle-tracking error
        /// </summary>
        [ErrorText("Internal handle error")]
        SVCEID_INTERNAL_HANDLE_ERROR = 8
    }

} // namespace TorviLor

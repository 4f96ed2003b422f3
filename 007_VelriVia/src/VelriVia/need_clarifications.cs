#region PrivateClassAccessModifier
namespace VelriVia
#endregion
{
    using Localization;

    /// <summary>
    /// A collection of error codes which can be returned by backoffice.
    /// </summary>
    public enum BackOfficeErrorCode
    {
        /// <summary>
        /// The message is badly formed. 
        /// In this context, corrupted means that 
        /// the message could not be understood and 
        /// was unable to be passed to components
        /// external to OMAN for interpretation
        /// </summary>
        [ErrorText("Corrupted binary message")]
        ELVAVEL_BOS_ERR_MESSAGE_CORRUPTED,  // bad message

        /// <summary>
        /// The message's type cannot be determined.
        /// </summary>
        [ErrorText("Message type missing from binary message")]
        ELVAVEL_BOS_ERR_MISSING_MESSAGE_TYPE,

        /// <summary>
        /// The message's type is unexpected.
        /// </summary>
        [ErrorText("Unexpected message type received")]
        ELVAVEL_BOS_ERR_BAD_MESSAGE_TYPE,
        
        /// <summary>
        /// A transaction ID could not be determined for the message.
        /// </summary>
        [ErrorText("Message is missing the transaction ID (host ID)")]
        ELVAVEL_BOS_ERR_MISSING_TRANSACTION_ID,

        /// <summary>
        /// No vendor-name found in the message.
        /// </summary>
        [ErrorText("Message is missing vendor name property")]
        ELVAVEL_BOS_ERR_MISSING_VENDOR,

        /// <summary>
        /// The back office unable to convert license to binary
        /// </summary>
        [ErrorText("(No longer used)")]
        ELVAVEL_BOS_ERR_CONVERTING_LICENSE,
        
        /// <summary>
        /// The back office was not able to sign a response message.
        /// </summary>
        [ErrorText("(No longer used)")]
        ELVAVEL_BOS_ERR_SIGNING_FAILED,

        /// <summary>
        /// The signature in the message is invalid.
        /// </summary>
        [ErrorText("Signature didn't pass validation.")]
        ELVAVEL_BOS_ERR_SIGNATURE_INVALID,
        
        /// <summary>
        /// The host ID in the request message is not valid
        /// </summary>
        [ErrorText("Invalid host ID for sync message")]
        ELVAVEL_BOS_ERR_INVALID_TRANSACTION_ID,

        /// <summary>
        /// (No longer used)
        /// </summary>
        [ErrorText("(No longer used)")]
        ELVAVEL_BOS_ERR_PROCESSING_FULFILLMENT,
        
        /// <summary>
        /// Unexpected error generating a back office response.
        /// </summary>
        [ErrorText("Unexpected exception while generating response")]
        ELVAVEL_BOS_ERR_GENERATING_RESPONSE,

        /// <summary>
        /// The publisher in the message could not be found in DB.
        /// </summary>
        [ErrorText("Unknown publisher identity name")]
        ELVAVEL_BOS_ERR_UNKNOWN_IDENTITY,

        /// <summary>
        /// The publisher in the message could not be found in DB.
        /// </summary>
        [ErrorText("The publisher name in the message is unknown")]
        ELVAVEL_BOS_ERR_UNKNOWN_VENDOR,

        /// <summary>
        /// activation server's website is using a license that doesn't 
        /// support us so we've been disabled.
        /// </summary>
        [ErrorText("Back-office not licensed for use with FNE client")]
        ELVAVEL_BOS_ERR_BACKOFFICE_LICENSE_UNAVAILABLE,

        /// <summary>
        /// Unknown host type.
        /// </summary>
        [ErrorText("Host type is not known to back-office")]
        ELVAVEL_BOS_ERR_UNKNOWN_HOST_TYPE,

        /// <summary>
        /// Host type is mismatched with what is in the back office
        /// </summary>
        [ErrorText("Host type in request does not match back-office records for host")]
        ELVAVEL_BOS_ERR_MISMATCHED_HOST_TYPE,
    
        /// <summary>
        /// Host ID types are mismatched with what is in the back office
        /// </summary>
        [ErrorText("Host ID type in request is not allowed for host type")]
        ELVAVEL_BOS_ERR_MISMATCHED_ID_TYPE,
        
        /// <summary>
        /// (No longer used)
        /// </summary>
        [ErrorText("(No longer used)")]
        ELVAVEL_BOS_ERR_MISMATCHED_VENDOR,
    
        /// <summary>
        /// Host entitlements are on hold.
        /// </summary>
        [ErrorText("Host is on hold, unable to process requests")]
        ELVAVEL_BOS_ERR_DEVICE_ON_HOLD,

        /// <summary>
        /// Host entitlements are mismatched with publisher record.
        /// </summary>
        [ErrorText("Request mismatched client vs. server")]
        ELVAVEL_BOS_ERR_MISMATCHED_DEVICE_TYPE,

        /// <summary>
        /// Activation Request missing required UUID
        /// </summary>
        [ErrorText("Request missing expected UUID")]
        ELVAVEL_BOS_ERR_MISSING_UUID,
        
        /// <summary>
        /// Host's UUID doesn't match UUID in the FlexNetActivationRequest
        /// </summary>
        [ErrorText("Request has mismatched UUID")]
        ELVAVEL_BOS_ERR_MISMATCHED_UUID,   
     
        /// <summary>
        /// Host's UUID doesn't match UUID assigned to that host id
        /// </summary>
        [ErrorText("Host's UUID does not match expected UUID for that host ID")]
        ELVAVEL_BOS_ERR_MISMATCHED_HOSTID_FOR_UUID,   
     
        /// <summary>
        /// A sync message didn't have an answer for one of the capabilities.
        /// </summary>
        [ErrorText("Request has invalid content")]
        ELVAVEL_BOS_ERR_BAD_REQUEST,

        /// <summary>
        /// Enterprise ID is mismatched with what is in the back office
        /// </summary>
        [ErrorText("Enterprise ID in request does not match back-office records for host")]
        ELVAVEL_BOS_ERR_MISMATCHED_ENTERPRISE_ID,

        /// <summary>
        /// A host id was submitted with a type which not supported or expected 
        /// for this back office
        /// </summary>
        [ErrorText("Host ID type in request is not supported")]
        ELVAVEL_BOS_ERR_UNSUPPORTED_ID_TYPE,

        /// <summary>
        /// Activation response type of buffered vs non-buffered was changed
        /// between activation runs.  This is not a supported case, e.g. they
        /// are two separate server implementations.
        /// </summary>
        [ErrorText("Host cannot switch between buffered and normal capability response")]
        ELVAVEL_BOS_ERR_MISMATCHED_RESPONSE_TYPE,

        /// <summary>
        /// The host claims to be a nonstandard host type, for example a
        /// VMWare virtual machine, yet the back office is not configured
        /// to accept any virtual machine hosts.
        /// While this could have been handled with an unattended activation
        /// failure, it is instead being handled by disabling the publisher.
        /// 10/13/06: we cannot disable publisher with "generic" error
        /// code as publisher is not going to be identified until the point
        /// of change.  so this error no longer causes an internal error.
        /// </summary>
        [ErrorText("Back-office not configured to allow virtual hosts")]
        ELVAVEL_BOS_ERR_NO_VIRTUAL_HOSTS,   

        /// <summary>
        /// Publisher is not licensed for FlexNet Embedded support.
        /// 10/13/06: we cannot disable publisher with "generic" error
        /// code.
        /// </summary>
        [ErrorText("Back-office not licensed for FlexNet Embedded support")]
        ELVAVEL_BOS_ERR_NOT_LICENSED, 

        /// <summary>
        /// SOFT breaking type should have a future date for bindingGracePeriodEnd
        /// </summary>
        [ErrorText("SOFT breaking type should have a future date for bindingGracePeriodEnd")]
        ELVAVEL_BOS_ERR_NOT_FUTURE_DATE,

        /// <summary>
        /// When activating and an existing record is present, the backup host
        /// ID must match.
        /// </summary>
        [ErrorText("Existing server has mismatched backup host ID with incoming request")]
        ELVAVEL_BOS_ERR_MISMATCHED_BACKUP_HOST_ID,

        /// <summary>
        /// When the backup host ID is the same as the primary host ID.
        /// </summary>
        [ErrorText("Backup host ID same as primary")]
        ELVAVEL_BOS_ERR_BACKUP_HOST_ID_SAME_AS_PRIMARY,

        /// <summary>
        /// When the backup host ID has a different type from the primary host ID.
        /// </summary>
        [ErrorText("Backup host ID must have same ID type as primary")]
        ELVAVEL_BOS_ERR_BACKUP_HOST_ID_NOT_SAME_TYPE_AS_PRIMARY,

        /// <summary>
        /// When the backup host is itself a host in the entitlements system.
        /// </summary>
        [ErrorText("Host entity already exists with same host ID as backup host")]
        ELVAVEL_BOS_ERR_BACKUP_HOST_ID_ALREADY_IN_USE,

        /// <summary>
        /// When submitting a request for a type of host record where
        /// the supplied host type does not exist or is not supported
        /// for this host class.
        /// </summary>
        [ErrorText("Host type in request does not support the request host class.")]
        ELVAVEL_BOS_ERR_UNSUPPORTED_HOST_TYPE,

        /// <summary>
        /// When creation of this demanded host in not allowed
        /// </summary>
        [ErrorText("Creation of this unknown host is not allowed.")]
        ELVAVEL_BOS_ERR_HOST_CREATE_DENIED,

        /// <summary>
        /// When access to this demanded host is not allowed
        /// </summary>
        [ErrorText("Access to this host is not allowed.")]
        ELVAVEL_BOS_ERR_HOST_ACCESS_DENIED,

        /// <summary>
        /// When an internal serverlet failure to acquire an
        /// aquire an exclusive lock on a host for processing request.
        /// </summary>
        [ErrorText("Unable to aquire lock for request processing")]
        ELVAVEL_BOS_ERR_LOCK_ACQUISITION_FAILED,

        /// <summary>
        /// When an internal serverlet failure to timeout while
        /// holding an exclusive lock on a host for processing a request.
        /// </summary>
        [ErrorText("Lock timed out during request processing")]
        ELVAVEL_BOS_ERR_LOCK_TIMED_OUT,

        /// <summary>
        /// When an internal serverlet failed to transact.
        /// </summary>
        [ErrorText("Transaction failed during request processing")]
        ELVAVEL_BOS_ERR_TRANSACTION_FAILED
    }

    /// <summary>
    /// An enum used to differentiate the types of dictionary values.
    /// </summary>
    public enum DictionaryValueTypeEnum
    {
        /// <summary>
        /// Dictionary value is of Unknown type.
        /// </summary>
        ELVAVEL_DICTIONARY_UNKNOWN_VALUE,

        /// <summary>
        /// Dictionary value is of string type.
        /// </summary>
        ELVAVEL_DICTIONARY_STR_VALUE,

        /// <summary>
        /// Dictionary value is of integer type.
        /// </summary>
        ELVAVEL_DICTIONARY_INT_VALUE
    }

    /// <summary>
    /// Downloads status values for the delegate.
    /// </summary>
    public enum DownloadStatus
    {
        /// <summary>
        /// Continue downloading the content.
        /// </summary>
        CONTINUE,

        /// <summary>
        /// Abort downloading the content.
        /// </summary>
        ABORT,

        /// <summary>
        /// Release the content. Purge the download.
        /// </summary>
        PURGE
    }

    /// <summary>
    /// Reports download progress and returns how the download should go on.
    /// </summary>
    /// <param name="currentSize">The size downloaded so far.</param>
    /// <param name="totalSize">The total size of the content.</param>
    /// <param name="userData">The caller's data.</param>
    /// <param name="exc">The exception raised, if any.</param>
    public delegate DownloadStatus DownloadStatusDelegate(long currentSize, long totalSize, object userData, System.Exception exc);

    /// <summary>
    /// Enumerated list of error categories to help with assisting
    /// in causing quick mapping to provider error conditions.
    /// </summary>
    public enum ErrorCategory
    {
        /// <summary>
        /// Catch-all value.  Unable to determine category.
        /// </summary>
        [ErrorText("Unknown")]
        FLXERRCAT_UNKNOWN = -1,

        /// <summary>
        /// No error, or error unspecified.
        /// </summary>
        [ErrorText("None")]
        FLXERRCAT_NONE = 0,

        /// <summary>
        /// Communications-level error. Publicly visible errors may need to
        /// be re-tagged if they would leak out implementation such as process,
        /// function, or structured exception names.
        /// </summary>
        [ErrorText("Public")]
        FLXERRCAT_PUBLIC = 1,

        /// <summary>
        /// Client- or server-side internal error.
        /// A request for an existing entitlement is here.
        /// </summary>
        [ErrorText("Internal")]
        FLXERRCAT_INTERNAL = 2,

        /// <summary>
        /// Other error, such as configuration issue. Client typically is
        /// pass-through for this class of error.
        /// A request entitlement against a bad FNE attribute starts here.
        /// </summary>
        [ErrorText("External")]
        FLXERRCAT_EXTERNAL = 3,

        /// <summary>
        /// Callout error.
        /// </summary>
        [ErrorText("Callout")]
        FLXERRCAT_CALLOUT = 4
    }
}

/*
 * Numeric export result codes, with zero for success. Many names alias one value: 10 carries
 * Unknown, ExportFail, ExportFailed and UnknownError, while 11 has only OperationWasCanceled5.
 */
namespace TelreRex.Codec.Interop;

public enum ExportError
{
    Success = 0,

    ExportTypeNotSet = 1,
    ExportOpenError = 2,

    MustOpenBeforeError = 3,

    WriteHeadersError = 4,
    WriteDataError = 5,

    NoSpaceLeftError = 6,

    PermissionDeniedError = 7,
    FinalizeError = 8,
    BadFileNameError = 9,
    Unknown = 10,

    /// <summary>
    /// Because values are shared, ToString may print any alias of a value, so messages built from
    /// the enum name need not match the name used in code.
    /// </summary>
    ExportFail = Unknown,
    ExportFailed = Unknown,

    // The client's export view (031) names the codes by their cause.
    BadParameter = ExportTypeNotSet,
    EncoderAllocationError = ExportOpenError,
    InternalError = MustOpenBeforeError,
    BadCodec = WriteHeadersError,
    IoOperationFailed = WriteDataError,
    OperationWasCanceled3 = FinalizeError,
    OperationWasCanceled5 = 11,
    OutOfSpace = NoSpaceLeftError,
    AccessDenied = PermissionDeniedError,
    InvalidFileName = BadFileNameError,
    UnknownError = Unknown
}

/// <summary>
/// This class defines common errors for ServerSDK.
/// This enum is not for side-specific use.
/// </summary>
namespace ServerSDK {
    /// <summary>
    /// Values are explicit, so reordering members keeps stored or compared codes stable; None is
    /// zero and is the default.
    /// </summary>
    public enum Error {
        None             = 0,
        CredentialsError = 1,
        ConnectionTimeOut= 2,
        ResponseTimeOut  = 3,
        ConnectionError  = 4,
        InvalidVersion   = 5,
        TransportError   = 6,
        SignatureError   = 7,
        TimestampError   = 8,
        MalformedJSON    = 9,
        InvalidResponse  = 10,
        ServerError      = 11,
        SessionExpired   = 12,
        NotLoggedIn      = 13,
        NotFound         = 14,
        UnknownError     = 15
    }
}

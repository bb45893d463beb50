/// <summary>
/// Pairs an authentication error code with its message; both are fixed at construction.
/// </summary>
public class AuthenticateCallbackError
{
    //
    // Summary:
    //     Authentication error code
    public AuthErrorCode ErrorCode { get; private set; }

    //
    // Summary:
    //     Authentication error message
    public string ErrorMessage { get; private set; }

    public AuthenticateCallbackError(AuthErrorCode errorCode, string errorMessage)
    {
        ErrorCode = errorCode;
        ErrorMessage = errorMessage;
    }
}

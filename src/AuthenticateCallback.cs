/// <summary>
/// Immutable record of one authentication event: its stage (start, complete or fail), the login
/// process involved, and an optional error that defaults to null. All three values are set only by
/// the constructor.
/// </summary>
public class AuthenticateCallback
{
    public enum CallbackType
    {
        StartAuth,
        Complete,
        Fail
    }

    /// <summary>
    /// Authentication callback type
    /// </summary>
    public CallbackType AuthType { get; private set; }

    public ILoginProcess UserLoginProcess { get; private set; }

    public AuthenticateCallbackError AuthenticateCallbackError { get; private set; }

    public AuthenticateCallback(CallbackType callbackType, ILoginProcess userLoginProcess, AuthenticateCallbackError authError = null)
    {
        AuthType = callbackType;
        UserLoginProcess = userLoginProcess;
        AuthenticateCallbackError = authError;
    }
}

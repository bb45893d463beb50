/// <summary>
/// Why a sign-in, account or password request failed.
/// </summary>
public enum AuthErrorCode
{
    AuthError,
    UnknownError,
    UserNotInDBError,
    ResetPasswordError,
    GetCustomerEsnsError,
    GetUserInfoError
}

/// <summary>
/// Where the player resets a forgotten password: a page of the game server in use.
/// </summary>
public static class ForgotPasswordURLData
{
    public static string CurrentForgotPasswordURL => WebService.BaseUrl + "/forgot-password";
}

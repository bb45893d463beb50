/// <summary>
/// Public fields holding a logged-in user's id, email and session token.
/// </summary>
public class UserLoginData
{
    public int Id;
    public string SelviZoUserName;
    public string Email;
    public string DalvirelId;
    public string SessionToken;
}

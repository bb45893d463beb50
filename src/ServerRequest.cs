/// <summary>
/// The game server's requests. WebService sends each one to the path {service}/{request}, with the
/// service it belongs to (see WebService).
/// </summary>
public enum ServerRequest
{
    CreateAccount,
    CheckEmailExists,
    CheckUserExists,
    RegisterDalvirel,
    GetSessionGuid,
    GetUserInfo,
    UpdateUser,
    UpdateNickname,
    ResetPassword,
    GetCustomerEsns,
    AgreePrivacyPolicy,
    ChangePassword,
    GetUserFriends,
    AddFriend,
    RemoveFriend,
    ListBags,
    UpdateBag,
    GetAppVersion,
    SendLogs
}

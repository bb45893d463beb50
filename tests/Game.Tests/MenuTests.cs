/*
 * Drives the running program with scripted input lines ("type", "click", "press", "key",
 * "seconds", "show") and checks the text that each "show" writes out. Most tests register accounts
 * in separate runs first, then run one or more sessions on a HostRun. Calling Run again on the
 * same HostRun starts the program once more, so what was kept from earlier runs can be checked.
 * Small helpers build sign-in scripts, append steps to them and cut the output at each "scene
 * MainNew" marker so that every show can be checked on its own.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

/// <summary>
/// The menu's profile, friends, device-registration, tab and send-logs jobs, typed at the running program against the
/// server stand-in; what they keep is checked after a restart with the same data folder.
/// </summary>
[Collection("Player")]
public class MenuTests : OnlineTests
{
    /// <summary>
    /// Every account uses this one password, so the AccountTests scripts can sign in as any user or
    /// add any user as a friend.
    /// </summary>
    private const string Password = "Secret123!";
    /// <summary>
    /// These prefixes are joined to a control's own name to build the path that "type" and "click"
    /// address.
    /// </summary>
    private const string Login = "Canvas/ScreenController/LoginScreenView/";
    private const string AddUser = "UserListView/_addUserDialog/";
    private const string EditUser = "UserListView/_editUserDialog/";
    private const string ProfileName = "Canvas/CreateProfileNameView/";

    /// <summary>
    /// Each name is registered in its own Online() run before the run under test starts, so the
    /// accounts already exist when a test signs in.
    /// </summary>
    private void Register(params string[] names)
    {
        foreach (string name in names)
            Online().Run(AccountTests.RegistrationLines(name, Password));
    }

    private static string[] SignedIn(string name) => AccountTests.SignIn(name, Password, remember: true);

    /// <summary>
    /// Split puts everything after the last marker in the last piece, which is the final show. If
    /// the output has no marker, the whole output comes back.
    /// </summary>
    private static string LastShow(string output) => output.Split("scene MainNew").Last();

    /// <summary>
    /// Concat builds a new array, so a shared prefix such as a sign-in script is not changed when
    /// steps are appended.
    /// </summary>
    private static string[] Then(string[] first, params string[] lines) => first.Concat(lines).ToArray();

    [Fact]
    public void AnEmailSignInAsksForAProfileNameAndRefusesAShortOne()
    {
        Register("amy");

        string output = Online().Run(
            "type " + Login + "_usernameInput amy@example.com", "type " + Login + "_passwordInput " + Password, "press LoginScreenView.Submit", "show",
            "type " + ProfileName + "_profileNameInputField al", "show",
            "type " + ProfileName + "_profileNameInputField amyjones", "click " + ProfileName + "_saveButton", "show");
        // Split puts the text before the first marker at index 0. So index 1 is the show after
        // signing in, index 2 the show after typing "al", and index 3 the show after saving.
        string[] shows = output.Split("scene MainNew");

        Assert.Contains("[Canvas]", shows[1]);
        // With the two-letter name "al" the save button must be disabled. After "amyjones" is
        // saved, the view is gone and the name is shown.
        Assert.Contains(ProfileName + "_saveButton (disabled)", shows[2]);
        Assert.DoesNotContain("CreateProfileNameView", shows[3]);
        Assert.Contains("_profileNameField = amyjones", shows[3]);
    }

    [Fact]
    public void AFriendAddedWithTheRightPasswordCanBeSwitchedToAndTheSwitchIsKept()
    {
        Register("amy", "bob");
        HostRun run = Online();

        // The first add uses a wrong password, so the first show must not list a second user item.
        // The retry with the right password must add item #2 as BOB.
        string added = run.Run(Then(SignedIn("amy"), "click MainMenuUIController/_profileButton", "click PlayerProfileView/_manageUserButton",
            "click UserListView/_addNewUserButton", "type " + AddUser + "_nameInputField bob", "type " + AddUser + "_passwordInputField wrong",
            "click " + AddUser + "_loginButton", "show", "type " + AddUser + "_passwordInputField " + Password, "click " + AddUser + "_loginButton", "show"));
        // The first password attempt here is wrong and must show the mismatch error. The right
        // password is then entered with the remember toggle clicked, and "seconds 2" waits before
        // the profile is opened to confirm bob is active.
        string switched = run.Run("click MainMenuUIController/_profileButton", "click PlayerProfileView/_profileSelectionButton",
            "click ProfileSelectionView/_profileItemView(Clone)#2/_profileButton", "type EnterPasswordView/_passwordInputField wrong",
            "click EnterPasswordView/_loginButton", "show", "type EnterPasswordView/_passwordInputField " + Password,
            "click EnterPasswordView/_rememberPasswordToggle", "click EnterPasswordView/_loginButton", "seconds 2", "click MainMenuUIController/_profileButton", "show");
        // After a restart the master user is back; bob stays among the profiles and is asked for his password again.
        string restarted = run.Run("click MainMenuUIController/_profileButton", "show", "click PlayerProfileView/_profileSelectionButton",
            "click ProfileSelectionView/_profileItemView(Clone)#2/_profileButton", "show");

        Assert.DoesNotContain("_userListItem(Clone)#2", added.Split("scene MainNew")[1]);
        Assert.Contains("_userListItem(Clone)#2/_userName = BOB", LastShow(added));
        Assert.Contains("EnterPasswordView/_errorText = Username and password do not match", switched.Split("scene MainNew")[1]);
        Assert.Contains("PlayerProfileView/_userNameText = bob", LastShow(switched));
        Assert.Contains("PlayerProfileView/_userNameText = amy", restarted.Split("scene MainNew")[1]);
        Assert.Contains("_profileItemView(Clone)#2/_profileNameField = bob", LastShow(restarted));
        Assert.Contains("[EnterPasswordView]", LastShow(restarted));
    }

    [Fact]
    public void AFriendsColourIsKeptAndDeletingOrLoggingOutAFriendIsKept()
    {
        Register("amy", "bob", "cat");
        HostRun run = Online();
        string[] users = { "click MainMenuUIController/_profileButton", "click PlayerProfileView/_manageUserButton" };
        run.Run(Then(SignedIn("amy"), AccountTests.AddFriend("bob", Password)));

        // This edits friend #2, picks the third colour item and applies it. The choice is then
        // read back from amy's row rather than from the screen.
        run.Run(Then(users, "click UserListView/_userListItem(Clone)#2/_editButton", "click " + EditUser + "_selectColorButton",
            "click ColorPickerView/_colorItemView(Clone)#3/_button", "click ColorPickerView/_applyButton"));
        // $p0 is bound to "amy", and the settings column is cast to string so its JSON can be
        // searched as text.
        string colours = (string)run.Query("select settings from User where nickName = $p0", "amy");
        // Deleting bob goes through his edit dialog. The following show must list only amy's item,
        // which has no #2 suffix.
        run.Run(Then(users, "click UserListView/_userListItem(Clone)#2/_editButton", "click " + EditUser + "_deleteUserButton", "click DeleteUserView/_yesButton"));
        string afterDelete = run.Run(Then(users, "show"));
        // Log out is offered for a friend switched to and remembered in this run.
        string loggedOut = run.Run(Then(AccountTests.AddFriend("cat", Password), "key Escape",
            "click MainMenuUIController/_profileButton", "click PlayerProfileView/_profileSelectionButton", "click ProfileSelectionView/_profileItemView(Clone)#2/_profileButton",
            "type EnterPasswordView/_passwordInputField " + Password, "click EnterPasswordView/_rememberPasswordToggle", "click EnterPasswordView/_loginButton", "seconds 2",
            "click MainMenuUIController/_profileButton", "click PlayerProfileView/_manageUserButton", "click UserListView/_userListItem(Clone)#2/_editButton", "show",
            "click " + EditUser + "_logOutButton", "show"));
        // A lone "show" in a new run checks that the logout was kept: the program must come back
        // to the login screen.
        string restarted = run.Run("show");

        Assert.Contains("\"DR000002\":{\"r\":0.2627451,\"g\":0.627451,\"b\":0.2784314", colours);
        Assert.DoesNotContain("BOB", LastShow(afterDelete));
        Assert.Contains("_userListItem(Clone)/_userName = AMY", LastShow(afterDelete));
        // The first show in this run is taken with cat's edit dialog open, so the log-out button
        // must be listed there. After the button is pressed, the last show must be the login
        // screen.
        Assert.Contains(EditUser + "_logOutButton", loggedOut.Split("scene MainNew")[1]);
        Assert.Contains("[LoginScreenView]", LastShow(loggedOut));
        Assert.Contains("[LoginScreenView]", LastShow(restarted));
    }

    [Fact]
    public void TheEvaluationNoticeRegistersTheDeviceToTheSignedInUserOnly()
    {
        Register("amy", "bob");
        // This one click step is reused in all three runs to open the registration view from the
        // notice.
        const string register = "click UIData/Ui#3/RegisterDeviceButton";

        // With no one signed in, pressing register must give the "log in first" message, and the
        // header must say the device is not registered.
        string signedOut = Online().Run("show", register, "click DeviceRegistrationView/_registerButton", "show");
        // These runs must happen in this order. Amy registers the device in the second run, and
        // the third run expects bob to be refused because of that registration.
        string amy = Online().Run(Then(SignedIn("amy"), register, "show", "click DeviceRegistrationView/_registerButton", "show"));
        string bob = Online().Run(Then(SignedIn("bob"), register, "click DeviceRegistrationView/_registerButton", "show"));

        Assert.Contains("UIData/Ui#3/Header = DEVICE NOT REGISTERED", signedOut.Split("scene MainNew")[1]);
        Assert.Contains("DeviceRegistrationView/_messageText = Please, log in first", LastShow(signedOut));
        // Index 2 is the show taken while the registration view is open, before register is
        // clicked. After amy registers, the view must be closed.
        Assert.Contains("DeviceRegistrationView/_esnText = DEMO-ESN-0001", amy.Split("scene MainNew")[2]);
        Assert.DoesNotContain("[DeviceRegistrationView]", LastShow(amy));
        Assert.Contains("DeviceRegistrationView/_messageText = This device is already registered to a different user.", LastShow(bob));
    }

    [Fact]
    public void BackFromTheUserListShowsTheProfileAgain()
    {
        Register("amy");

        // "seconds 1" gives the screen time to go back before the show is taken.
        string output = Online().Run(Then(SignedIn("amy"), "click MainMenuUIController/_profileButton", "click PlayerProfileView/_manageUserButton",
            "key Escape", "seconds 1", "show"));

        Assert.DoesNotContain("[UserListView]", LastShow(output));
        Assert.Contains("[PlayerProfileView]", LastShow(output));
    }

    [Fact]
    public void OfflineBackClosesTheEditDialogThatRefusedADelete()
    {
        Register("amy", "bob");
        HostRun run = Online();
        run.Run(Then(SignedIn("amy"), AccountTests.AddFriend("bob", Password)));
        // The setting is changed only after bob was added online, so only the next run is offline.
        // In that run the delete is refused, and Escape must close the edit dialog while leaving
        // the user list open.
        run.Settings["UNITY_OFFLINE"] = "1";

        string output = run.Run("click MainMenuUIController/_profileButton", "click PlayerProfileView/_manageUserButton",
            "click UserListView/_userListItem(Clone)#2/_editButton", "click " + EditUser + "_deleteUserButton", "key Escape", "show");

        Assert.Contains("[UserListView]", LastShow(output));
        Assert.DoesNotContain(EditUser, LastShow(output));
    }

    [Fact]
    public void TabTogglesSwitchTheClubAndHistoryTabs()
    {
        Register("amy");

        string output = Online().Run(Then(SignedIn("amy"), "click MainMenuUIController/_profileButton", "click PlayerProfileView/_bagMappingButton",
            "click ClubManagementView/_manageBagToggle", "show", "key Escape", "click MainMenuUIController/_profileButton",
            "click PlayerProfileView/_historyButton", "click SessionHistoryView/_challengesToggle", "show"));
        // The sign-in output already holds one marker, so the two shows in this script are at
        // indices 2 and 3.
        string[] shows = output.Split("scene MainNew");

        Assert.Contains("ClubManagementView/_bagStatsTabToggle = off", shows[2]);
        Assert.Contains("ClubManagementView/_manageBagView/_showAddClubPopupButton", shows[2]);
        Assert.Contains("SessionHistoryView/_practiceToggle = off", shows[3]);
        Assert.Contains("SessionHistoryView/_rightHeader = Leaderboard", shows[3]);
    }

    [Fact]
    public void SendLogsZipsTheCurrentLogToTheServerAndThePreviousOnlyWhenThereIsOne()
    {
        // No account is registered here, because sending logs needs no sign-in.
        HostRun run = Online();

        // The first run has no earlier log, so the previous-log button must be disabled. The
        // second run has the first run's log, so the button must be enabled.
        string first = run.Run("press SendLogsPopupView.Show", "show", "click SendLogsPopupView/currentLogBtn");
        string second = run.Run("press SendLogsPopupView.Show", "show", "click SendLogsPopupView/previousLogBtn");

        Assert.Contains("SendLogsPopupView/previousLogBtn (disabled)", first);
        Assert.DoesNotContain("previousLogBtn (disabled)", second);
        // There must be exactly two uploads: the current log from the first run and the previous
        // log from the second.
        Assert.Equal(2, GameServer.ServerStandIn.ReceivedLogs.Count);
        // Each upload pairs a device id with zip bytes. Each archive must hold a non-empty entry
        // whose name ends in "app.log", compared ordinally.
        foreach (var (esn, zip) in GameServer.ServerStandIn.ReceivedLogs)
        {
            Assert.Equal("DEMO-ESN-0001", esn);
            using (var archive = new ZipArchive(new MemoryStream(zip)))
                Assert.Contains(archive.Entries, entry => entry.Name.EndsWith("app.log", StringComparison.Ordinal) && entry.Length > 0);
        }
    }
}

/*
 * Drives the game through scripted text commands and checks the text it prints back. Helper
 * methods build command lines that type into fields, click or press named controls, pick dropdown
 * entries and "show", which dumps the current screen, and each test passes them to HostRun.Run,
 * mostly on a run from Online(). Each output is split on "scene MainNew", so piece n holds the
 * dump of the n-th show in that run and piece 0 holds what came before the first one. Accounts
 * made by Register in one run are signed into from later runs, so these tests rely on registered
 * users and friends persisting between runs.
 */
using System.Linq;
using Xunit;

/// <summary>
/// Sign in, remember me, guest, log out and the forced password change, typed at the running program
/// against the web-server stand-in, from an account made through the game's own registration screens.
/// </summary>
[Collection("Player")]
public class AccountTests : OnlineTests
{
    /// <summary>
    /// Scene path prefixes of the login and registration screens; control names are appended to
    /// them for the type and click commands.
    /// </summary>
    private const string Login = "Canvas/ScreenController/LoginScreenView/";
    private const string Registration = "Canvas/ScreenController/RegistrationView/";

    /// <summary>
    /// Runs the whole registration in a fresh online run and ends with one show; if the
    /// registration view is still in that final dump, the account was not made and the test fails
    /// here instead of at a later sign-in.
    /// </summary>
    private void Register(string name, string password)
    {
        string output = Online().Run(RegistrationLines(name, password).Concat(new[] { "show" }).ToArray());
        Assert.DoesNotContain("[RegistrationView]", output.Split("scene MainNew").Last());
    }

    // The registration forms, filled as a new user would.
    internal static string[] RegistrationLines(string name, string password)
    {
        // The e-mail is built from the name, so registering one name twice gives the same address,
        // which the taken-email test depends on. The first six lines open the form and fill screen
        // one without pressing its Check, which is why that test takes them with Take(6).
        return new[]
        {
            "press LoginScreenView.CreateAccount",
            "type " + Registration + "_regScreen1/FirstName John",
            "type " + Registration + "_regScreen1/LastName Doe",
            "type " + Registration + "_regScreen1/Email " + name + "@example.com",
            "click " + Registration + "_regScreen1/Male",
            "click " + Registration + "_regScreen1/RightHandToggle",
            "press RegistrationView.Registration1_Check",
            "type " + Registration + "_regScreen2/Address1 1 Main St",
            "type " + Registration + "_regScreen2/City Springfield",
            "pick " + Registration + "_regScreen2/Country 1",
            "press RegistrationScreen2.CountryValueChange 1",
            "press RegistrationView.Registration2_Check",
            "type " + Registration + "_regScreen3/ProfileNameInput " + name,
            "type " + Registration + "_regScreen3/RegistrationPassword " + password,
            "type " + Registration + "_regScreen3/RegistrationPasswordRetype " + password,
            "click " + Registration + "_regScreen3/TOS",
            "press RegistrationView.CreateAccount"
        };
    }

    // From the menu, the signed-in user adds a friend through the profile's user list.
    internal static string[] AddFriend(string name, string password)
    {
        // The friend is added by entering that account's own name and password in the add-user
        // dialog, so the account must already be registered.
        const string addUser = "UserListView/_addUserDialog/";
        return new[] { "click MainMenuUIController/_profileButton", "click PlayerProfileView/_manageUserButton", "click UserListView/_addNewUserButton",
            "type " + addUser + "_nameInputField " + name, "type " + addUser + "_passwordInputField " + password, "click " + addUser + "_loginButton" };
    }

    /// <summary>
    /// Clicks the remember-me toggle only when asked, then submits and shows, so each call adds
    /// exactly one dump to the output. Example: SignIn("amy", "x") gives four lines (two types, the
    /// submit press, show), and with remember: true five.
    /// </summary>
    internal static string[] SignIn(string name, string password, bool remember = false)
    {
        var lines = new[] { "type " + Login + "_usernameInput " + name, "type " + Login + "_passwordInput " + password };
        return lines.Concat(remember ? new[] { "click " + Login + "_rememberMeToggle" } : new string[0])
            .Concat(new[] { "press LoginScreenView.Submit", "show" }).ToArray();
    }

    /// <summary>
    /// With no show in the output, Split gives one piece, so the whole output comes back.
    /// </summary>
    private static string LastShow(string output) => output.Split("scene MainNew").Last();

    [Fact]
    public void SignInRefusesAnEmptyFieldAndAWrongPasswordThenSignsInAndListsTheStoredFriends()
    {
        Register("amy", "Secret123!");
        Register("bob", "Secret123!");
        HostRun run = Online();
        // The first Run signs amy in and adds bob; the next Run on the same object starts back at
        // the login screen, as its asserts expect without remember me.
        run.Run(SignIn("amy", "Secret123!").Concat(AddFriend("bob", "Secret123!")).ToArray());

        // Submit with empty fields, then a wrong password, then the right one, each closed by a
        // show, so pieces 1 to 3 hold those three outcomes in order.
        string output = run.Run(new[] { "press LoginScreenView.Submit", "show" }
            .Concat(SignIn("amy", "wrong")).Concat(SignIn("amy", "Secret123!")).ToArray());

        string[] shows = output.Split("scene MainNew");
        Assert.Contains("_userFeedback = Please enter your username and password.", shows[1]);
        Assert.Contains("_userFeedback = Invalid username or password.", shows[2]);
        Assert.Contains("[ProfileSelectionView]", shows[3]);
        // The stored friend appears as a second profile item after amy's own.
        Assert.Contains("_profileItemView(Clone)/_profileNameField = amy", shows[3]);
        Assert.Contains("_profileItemView(Clone)#2/_profileNameField = bob", shows[3]);
        Assert.DoesNotContain("[LoginScreenView]", shows[3]);
    }

    [Fact]
    public void RegisteringATakenEmailAsksForAnotherAndTheAnswerEmptiesTheField()
    {
        Register("amy", "Secret123!");
        string popup = Registration + "EmailIsNotUniquePopup/";

        // Trace: piece 1 is screen one before Check, piece 2 the popup after Check, piece 3 after
        // choosing a different e-mail and checking again, piece 4 the result of checking with a
        // fresh address.
        string output = Online().Run(RegistrationLines("amy", "Secret123!").Take(6).Concat(new[]
        {
            "show", "press RegistrationView.Registration1_Check", "show", "click " + popup + "UseDifferentEmailButton", "press RegistrationView.Registration1_Check", "show",
            "type " + Registration + "_regScreen1/Email other@example.com", "press RegistrationView.Registration1_Check", "show"
        }).ToArray());

        string[] shows = output.Split("scene MainNew");
        // The first form, before Continue: no popup, and no Cancel of the no-connection screen.
        Assert.Contains(Registration + "_regScreen1/Email", shows[1]);
        Assert.DoesNotContain(popup, shows[1]);
        Assert.DoesNotContain("_noConnectionScreenCancelButton", shows[1]);
        Assert.Contains(popup + "Message = This e-mail address is already in use.", shows[2]);
        // The field is empty: the check stops there and asks the server nothing, so the popup stays closed.
        Assert.DoesNotContain(popup, shows[3]);
        Assert.Contains(Registration + "_regScreen1/Email", shows[3]);
        // A fresh address passes the check and reaches the second screen.
        Assert.Contains(Registration + "_regScreen2/Address1", shows[4]);
    }

    [Fact]
    public void OfflineTheRegistrationSaysThereIsNoConnectionAndItsCancelReturnsToTheLoginScreen()
    {
        // Made with new HostRun() instead of Online(), and the asserts expect the no-connection
        // screen from that run.
        string output = new HostRun().Run("press LoginScreenView.CreateAccount", "show", "click " + Registration + "NoConnectionScreen/_noConnectionScreenCancelButton", "show");

        string[] shows = output.Split("scene MainNew");
        Assert.Contains(Registration + "NoConnectionScreen/Message = No internet connection.", shows[1]);
        Assert.Contains("button " + Registration + "NoConnectionScreen/_noConnectionScreenCancelButton", shows[1]);
        Assert.DoesNotContain(Registration + "EmailIsNotUniquePopup", shows[1]);
        // The first registration form must not be open behind the no-connection screen.
        Assert.DoesNotContain(Registration + "_regScreen1", shows[1]);
        Assert.Contains("[LoginScreenView]", shows[2]);
        Assert.DoesNotContain("[RegistrationView]", shows[2]);
    }

    [Fact]
    public void RememberMeSignsInAtTheNextStartAlsoOffline()
    {
        Register("bob", "Secret123!");
        HostRun run = Online();
        run.Run(SignIn("bob", "Secret123!", remember: true));

        // A run with only a show checks that the remembered session signs bob in at start.
        string next = run.Run("show");
        // With UNITY_OFFLINE set to 1 in this run's settings, the following run must still show
        // bob signed in.
        run.Settings["UNITY_OFFLINE"] = "1";
        string offline = run.Run("show");

        Assert.Contains("_profileNameField = bob", LastShow(next));
        Assert.DoesNotContain("[LoginScreenView]", LastShow(next));
        Assert.Contains("_profileNameField = bob", LastShow(offline));
    }

    [Fact]
    public void ATypedPasswordSignsInWhenTheRememberedSessionHasExpired()
    {
        Register("eve", "Secret123!");
        HostRun run = Online();
        run.Run(SignIn("eve", "Secret123!", remember: true));
        // Overwrites eve's stored session token with another value, which the test treats as an
        // expired session; $p0 and $p1 take the two arguments in order.
        run.Query("UPDATE [User] SET sessionToken = $p0 WHERE nickName = $p1", "expired", "eve");

        // No remember this time: the typed password alone must sign eve in despite the stale
        // token.
        string output = run.Run(SignIn("eve", "Secret123!"));

        Assert.Contains("_profileNameField = eve", LastShow(output));
        Assert.DoesNotContain("[LoginScreenView]", LastShow(output));
    }

    [Fact]
    public void LogOutReturnsToTheLoginScreenAndForgetsTheUser()
    {
        Register("cat", "Secret123!");
        HostRun run = Online();

        // Pieces: 1 after sign-in, 2 the profile with cat's name, 3 the last after log out.
        string output = run.Run(SignIn("cat", "Secret123!", remember: true)
            .Concat(new[] { "click MainMenuUIController/_profileButton", "show", "click Canvas/ScreenController/PlayerProfileView/_logOutButton", "show" }).ToArray());
        // Remember me was set, so a later run still at the login screen shows log out also dropped
        // the remembered user.
        string next = run.Run("show");

        Assert.Contains("_userNameText = cat", output.Split("scene MainNew")[2]);
        Assert.Contains("[LoginScreenView]", LastShow(output));
        Assert.DoesNotContain("[PlayerProfileView]", LastShow(output));
        Assert.Contains("[LoginScreenView]", LastShow(next));
        Assert.DoesNotContain("_profileNameField", LastShow(next));
    }

    [Fact]
    public void LoginAsGuestHidesThePanel()
    {
        // Piece 1 is the login screen at start; after the guest button the last piece must lack
        // it.
        string output = Online().Run("show", "click " + Login + "_loginAsGuestButton", "show");

        Assert.Contains("[LoginScreenView]", output.Split("scene MainNew")[1]);
        Assert.DoesNotContain("[LoginScreenView]", LastShow(output));
    }

    [Fact]
    public void ForcedPasswordChangeAsksForANewPasswordThenSignsIn()
    {
        Register("dan", "Secret123!");
        // ForcePasswordChange must return true, so the flag is in place before dan signs in.
        Assert.True(GameServer.ServerStandIn.ForcePasswordChange("dan"));
        const string view = "Canvas/ScreenController/NewPolicyAndPasswordView/";

        // Next is clicked once before agreeing, and the show after it must still list the view
        // with Next disabled; only after the toggle does Next move on to the credentials form.
        string output = Online().Run(SignIn("dan", "Secret123!").Concat(new[]
        {
            "click " + view + "_privacyNextButton",
            "show",
            "click " + view + "_agreeToggle",
            "click " + view + "_privacyNextButton",
            "type " + view + "_profileNameInputField dan",
            "type " + view + "_passwordInputField Better456!",
            "type " + view + "_retypePasswordInputField Better456!",
            "click " + view + "_submitCredentialsButton",
            "show"
        }).ToArray());
        // A separate run signs in with the new password, proving the change was stored on the
        // server.
        string again = Online().Run(SignIn("dan", "Better456!"));

        Assert.Contains("[NewPolicyAndPasswordView]", output.Split("scene MainNew")[1]);
        // Next waits for the agree toggle.
        Assert.Contains(view + "_privacyNextButton (disabled)", output.Split("scene MainNew")[2]);
        Assert.Contains(view + "_agreeToggle = off", output.Split("scene MainNew")[2]);
        Assert.Contains("_profileNameField = dan", LastShow(output));
        Assert.Contains("_profileNameField = dan", LastShow(again));
    }
}

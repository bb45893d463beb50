/*
 * Drives the game runner with device settings set in run.Settings before each run, and checks the
 * status texts, popups and club data that `show` lists. Game makes a fresh run on GameRunner.dll
 * with the given settings. The menu tests use Online directly and stay on the run's first program.
 * Shows puts "\n" in front before splitting on "\nscene ", so shows[1] is the first `show`.
 */
using System.Linq;
using Xunit;

/// <summary>
/// The launch monitor's status and battery, the club sensor's swings, the system language, the membership and log-in
/// prompts and the developers' aids, on the running program; the device's settings are the SDK stand-in's.
/// </summary>
[Collection("Player")]
public class DeviceTests : OnlineTests
{
    private const string Practice = "game Practice";

    private HostRun Game(params (string setting, string value)[] settings)
    {
        HostRun run = Online();
        run.Program = "GameRunner.dll";
        foreach (var (setting, value) in settings)
            run.Settings[setting] = value;
        return run;
    }

    private static string[] Shows(string output) => ("\n" + output).Split("\nscene ");

    [Fact]
    public void TheConnectionStatusFollowsTheDeviceAndItsLicence()
    {
        // The `licensed` line falls between the two shows. Before it the licence is still being
        // checked; after it the USB connection is shown.
        string connected = Play(Game(("LM_CONNECTION", "USB_MODE")), Practice, "seconds 1", "show", "licensed", "seconds 1", "show");
        // With LM_CONNECTED set to 0, the status pill stays on Discovering.
        string missing = Play(Game(("LM_CONNECTED", "0")), Practice, "seconds 1", "show");

        Assert.Contains("UIConnectionStatusDot/connectionLabel = Checking license...", Shows(connected)[1]);
        Assert.Contains("UIConnectionStatusPill/_connStatusText = Please wait...", Shows(connected)[1]);
        Assert.Contains("UIConnectionStatusDot/connectionLabel = Connected", Shows(connected)[2]);
        Assert.Contains("UIConnectionStatusPill/_connStatusText = USB Mode", Shows(connected)[2]);
        Assert.Contains("UIConnectionStatusPill/_connStatusText = Discovering...", missing);
    }

    [Fact]
    public void ALowBatteryIsWarnedOfOnceAndNotWhileCharging()
    {
        const string ok = "click UIData/MenuPopupUI/Grid/PopupButton(Clone)";
        // At 5% battery the warning appears within seven seconds. After OK is clicked and another
        // seven seconds pass, no second warning appears.
        string low = Play(Game(("LM_BATTERY", "5")), Practice, "licensed", "seconds 7", "show", ok, "seconds 7", "show");
        // The same 5% with LM_CHARGING set to 1 shows the percentage but no warning.
        string charging = Play(Game(("LM_BATTERY", "5"), ("LM_CHARGING", "1")), Practice, "licensed", "seconds 7", "show");

        Assert.Contains("UIData/Ui#2/BatteryPercentage = 5%", Shows(low)[1]);
        Assert.Contains("UIData/MenuPopupUI/HeaderLabel = LOW BATTERY", Shows(low)[1]);
        Assert.DoesNotContain("LOW BATTERY", Shows(low)[2]);
        Assert.Contains("UIData/Ui#2/BatteryPercentage = 5%", charging);
        Assert.DoesNotContain("LOW BATTERY", charging);
    }

    [Fact]
    public void TheClubSensorsSwingGivesTheShotsClubDataAndARepeatedSwingIsIgnored()
    {
        // The club sensor is made ready through the SkyPro screen. A shot is typed, then a swing,
        // and a second swing comes after the first shot's twelve seconds.
        string output = Play(Game(), Practice, "click GameSceneUIController/_clubPopUpManager/_clubButton", "click ClubSelectionPopup/ClubSelectionPanel/_woodClubButtons1",
            "click GameSceneUIController/_hudView/_pauseButton", "click PauseMenu/_shotOptimizerButton", "click ClubDataView/_skyProButton",
            "click SkyProInstructionsView/_skyProSlider", "sensor ready", "key Escape",
            "shot ballSpeed=150 launchAngle=12 backSpin=3000 carry=240 offline=-8 height=32 clubSpeed=105",
            "sensor swing 1000 clubSpeed=40 attackAngle=-0.05 dynamicLoft=0.2", "seconds 12", "show", "sensor swing 1000 clubSpeed=45", "seconds 2", "show");

        Assert.Contains("ClubDataView/_skyProButtonText = Disable SkyPro", Shows(output)[1]);
        Assert.Contains("ClubDataView/_clubSpeed = 89", Shows(output)[1]);
        Assert.Contains("ClubDataView/_dynamicLoftValue = 11.5", Shows(output)[1]);
        Assert.Contains("ClubDataView/_attackOfAngleStringValue = Downward", Shows(output)[1]);
        // The second show still holds the first swing's club speed of 89. No value from the
        // clubSpeed=45 swing appears, so the repeated swing was ignored.
        Assert.Contains("ClubDataView/_clubSpeed = 89", Shows(output)[2]);
    }

    [Fact]
    public void TheSystemLanguageGivesTheTexts()
    {
        HostRun run = Online();
        // No one is signed in, so opening the bag gives the sign-in warning, here in German.
        run.Settings["UNITY_SYSTEM_LANGUAGE"] = "German";

        string output = Play(run, "click MainMenuUIController/_profileButton", "click PlayerProfileView/_bagMappingButton", "show");

        Assert.Contains("UIData/Ui/WarningText = Zum Verwalten der Schläger ist eine Anmeldung erforderlich.", output);
    }

    [Fact]
    public void MembershipAndLogInPromptsShowWhereTheyAreRefused()
    {
        // Signed out, the bag button brings up the warning, and the club management view is never
        // listed.
        string loggedOut = Play(Online(), "click MainMenuUIController/_profileButton", "click PlayerProfileView/_bagMappingButton", "show");
        // The click on the lefty toggle brings up the membership prompt, and the toggle stays off.
        string membership = Play(Game(), Practice, "click GameSceneUIController/_hudView/_pauseButton", "click PauseMenu/_settingsButton",
            "click GameSettings/_leftyToggle", "show");

        Assert.Contains("UIData/Ui/WarningText = You must be logged in to manage clubs.", loggedOut);
        Assert.DoesNotContain("[ClubManagementView]", loggedOut);
        Assert.Contains("UIData/Ui/Header = Membership Required", membership);
        Assert.Contains("GameSettings/_leftyToggle = off", membership);
    }

    [Fact]
    public void TheDevelopersAidsRunWithoutErrors()
    {
        // ShowElements1 sets its button text to Off. SetQuality3 turns quality 3 on and quality 1
        // off.
        string output = Play(Game(), Practice, "press GraphicPerformanceTestController.ShowElements1", "press GraphicPerformanceTestController.SetQuality3", "show");

        Assert.Contains("GraphicPerformanceTestController/ButtonText1 = Off", output);
        Assert.Contains("GraphicPerformanceTestController/QualityButtonText3 = On", output);
        Assert.Contains("GraphicPerformanceTestController/QualityButtonText1 = Off", output);
    }
}

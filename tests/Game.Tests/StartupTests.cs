using System;
using Xunit;

[Collection("Player")]
public class StartupTests
{
    [Fact]
    public void StartShowsTheLoginScreen()
    {
        var run = new HostRun();
        int port = HostRun.FreePort();
        GameServer.ServerStandIn.Start(port);
        try
        {
            run.Settings["GAME_SERVER_URL"] = "http://127.0.0.1:" + port;
            string output = run.Run("show");

            Assert.Contains("scene MainNew", output);
            Assert.Contains("[LoginScreenView]", output);
            Assert.Contains("LoginScreenView/_usernameInput", output);
            Assert.DoesNotContain("[MenuPopupUI]", output);
            Assert.DoesNotContain("Exception", output);
        }
        finally
        {
            GameServer.ServerStandIn.Stop();
        }
    }

    // Offline, the warning counts the days left of the offline allowance (one day after the last online date).
    [Fact]
    public void OfflineStartWithinTheLimitWarnsOfTheDaysLeft()
    {
        var run = new HostRun();
        // A last-online date of now gives an allowance ending a day later, so one day is left.
        LastOnline(run, DateTime.Now);

        string output = run.Run("show");

        Assert.Contains("[MenuPopupUI]", output);
        Assert.Contains("You have 1 days remaining of offline use", output);
        Assert.Contains("[LoginScreenView]", output);
    }

    [Fact]
    public void OfflineStartPastTheLimitOnlyQuits()
    {
        var run = new HostRun();
        // Three days back is past the one-day allowance, so only the exit remains.
        LastOnline(run, DateTime.Now.AddDays(-3));

        string output = run.Run("show", "click UIData/MenuPopupUI/Grid/PopupButton(Clone)", "show");

        Assert.Contains("You must connect to the Internet in order to continue using", output);
        Assert.Contains("PopupButton(Clone)/Text = EXIT", output);
        // Dropping the piece before the first match leaves one piece per printed popup button, and
        // there must be exactly one.
        Assert.Single(output.Split("button UIData/MenuPopupUI/")[1..]);
        Assert.Contains("Application.Quit", output);
        // A single "scene MainNew" means the click quit without reloading the scene.
        Assert.Equal(1, output.Split("scene MainNew").Length - 1);
    }

    // The device check stays in force: the licence is never confirmed, so no game starts from the menu, and a typed line
    // reaches only the handlers that buttons are wired to.
    [Fact]
    public void StartingAGameNeedsAVerifiedDevice()
    {
        string output = new HostRun().Run("press LoadLvls.LoadPracticeLevel", "show", "press LoadLvls.Load DrivingRangePC", "show");

        Assert.Contains("Canvas/_dashboardUserFeedback = Please Verify Device Connectivity", output);
        Assert.Contains("error: LoadLvls.Load is not wired to a button", output);
        Assert.DoesNotContain("scene DrivingRangePC", output);
    }

    private static void LastOnline(HostRun run, DateTime date)
    {
        // This sets the variable for the test process, so DatabaseManager writes the date into
        // this run's folder. It has to happen before that call.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", run.DataPath);
        DatabaseManager.UpdateLastOnlineDate(date);
    }
}

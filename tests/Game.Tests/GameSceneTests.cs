using System;
using System.Linq;
using Xunit;

/// <summary>
/// The driving-range scene, behind the device check: each run starts the program with the server stand-in, and the
/// test runner's `game TYPE` line loads "DrivingRangePC" as LoadLvls would; shots and clicks are typed as a player would.
/// </summary>
[Collection("Player")]
public class GameSceneTests : OnlineTests
{
    private const string Displays = "GameSceneCompositionRoot/_numericDisplays/";
    private const string LongShot = "shot ballSpeed=150 launchAngle=12 sideAngle=-2 backSpin=3000 carry=240 offline=-8 height=32 clubSpeed=105";
    private const string ShortShot = "shot ballSpeed=100 launchAngle=20 backSpin=8000 carry=140 offline=3 height=28 clubSpeed=80";
    // A shot flies, rolls and is watched before the next ball is teed.
    private const string BallAtRest = "seconds 12";
    private const string Practice = "game Practice";

    // One run of the program, with its own data folder unless one is given.
    private HostRun Run(HostRun run = null)
    {
        run = Online(run);
        run.Program = "GameRunner.dll";
        return run;
    }

    // What the last `show` listed for the object at the end of PATH.
    private static string Shown(string output, string path)
    {
        // Last throws InvalidOperationException when no line matches, so a missing display fails
        // the test here. When there are several shows, the last listing wins.
        string line = output.Split('\n').Last(l => l.Contains(path + " = "));
        // Takes everything after the first " = " on the line, so "_carry = 240" gives "240".
        return line.Substring(line.IndexOf(" = ", StringComparison.Ordinal) + 3).Trim();
    }

    private static string[] SignedUp(string name) => AccountTests.RegistrationLines(name, "Secret123!");

    private static string[] SignedIn(string name) => AccountTests.SignIn(name, "Secret123!");

    [Fact]
    public void TypedShotsShowTheirNumbersAndAreStoredWithTheSessionAndDeleteTakesTheLastOneAway()
    {
        HostRun run = Run();
        Play(run, SignedUp("amy"));

        string output = Play(run, SignedIn("amy").Concat(new[] { Practice, LongShot, BallAtRest, "show", ShortShot, BallAtRest, "show" }).ToArray());
        // Splitting on the scene name makes shows[1] and shows[2] the listings after the first and
        // second shot.
        string[] shows = output.Split("scene DrivingRangePC");

        Assert.Equal(("1", "240", "150", "-8"), (Shown(shows[1], Displays + "_shotNumber"), Shown(shows[1], Displays + "_carry"), Shown(shows[1], Displays + "_ballSpeed"), Shown(shows[1], Displays + "_offline")));
        Assert.Equal(("2", "140", "100", "3"), (Shown(shows[2], Displays + "_shotNumber"), Shown(shows[2], Displays + "_carry"), Shown(shows[2], Displays + "_ballSpeed"), Shown(shows[2], Displays + "_offline")));
        // Counts only rows with isDeleted = 0 for the nickname passed as $p0.
        const string amysShots = "select count(*) from Shot s join Activity a on a.id = s.activityId join Session se on se.id = a.sessionId join User u on u.id = se.userId where u.nickName = $p0 and s.isDeleted = 0";
        Assert.Equal(2L, run.Query(amysShots, "amy"));

        // A second session in the same data folder adds two more shots. Deleting the last one puts
        // the displays back on shot 1 and leaves the count at 2 + 1 = 3.
        string afterDelete = Play(run, SignedIn("amy").Concat(new[] { Practice, LongShot, BallAtRest, ShortShot, BallAtRest, "click GameSceneCompositionRoot/_replayDeleteView/_deleteButton", "show" }).ToArray());

        Assert.Equal(("1", "240"), (Shown(afterDelete, Displays + "_shotNumber"), Shown(afterDelete, Displays + "_carry")));
        Assert.Equal(3L, run.Query(amysShots, "amy"));
    }

    [Fact]
    public void ReplayFliesTheLastShotAgainWithoutStoringItAndExitLeavesForTheMenu()
    {
        // "frames 1" takes the show one frame into the replay, when the replay button is not
        // listed. After the ball rests, the displays are still on shot 2 with a carry of 140, so
        // the replay added no shot.
        string output = Play(Run(), Practice, LongShot, BallAtRest, ShortShot, BallAtRest,
            "click GameSceneCompositionRoot/_replayDeleteView/_replayButton", "frames 1", "show", BallAtRest, "show",
            "click GameSceneUIController/_hudView/_pauseButton", "show", "click PauseMenu/_exitButton", "seconds 5", "show");
        string[] shows = ("\n" + output).Split("\nscene ");

        Assert.False(shows[1].Contains("_replayDeleteView/_replayButton"), output);
        Assert.Equal(("2", "140"), (Shown(shows[2], Displays + "_shotNumber"), Shown(shows[2], Displays + "_carry")));
        Assert.Contains("_replayDeleteView/_replayButton", shows[2]);
        Assert.Contains("[PauseMenu]", shows[3]);
        // Five seconds after Exit, the scene listed is MainNew.
        Assert.StartsWith("MainNew", shows[4]);
    }

    [Fact]
    public void GameSettingsAreKeptForTheNextGame()
    {
        // Both games run in the same data folder, so the second game reads the settings the first
        // one changed.
        HostRun run = Run();
        Play(run, Practice, "click GameSceneUIController/_hudView/_pauseButton", "click PauseMenu/_settingsButton",
            "click GameSettings/_totalDistanceToggle", "pick GameSettings/_tracerDropdown FIVE");

        string settings = Play(run, Practice, "click GameSceneUIController/_hudView/_pauseButton", "click PauseMenu/_settingsButton", "show");

        Assert.Equal(("off", "FIVE"), (Shown(settings, "GameSettings/_totalDistanceToggle"), Shown(settings, "GameSettings/_tracerDropdown/m_CaptionText")));
    }

    [Fact]
    public void AUserWhoseServerSettingsSayMetricSeesMetresAndKilometresPerHour()
    {
        HostRun run = Run();
        Play(run, SignedUp("eva"));
        GameServer.ServerStandIn.SetMetricUnits("eva");

        string shown = Play(run, SignedIn("eva").Concat(new[] { Practice, LongShot, BallAtRest, "show" }).ToArray());

        // The long shot's 240 yards of carry shows as 219 (240 × 0.9144 = 219.5 m), and its ball
        // speed of 150 shows as 241 (150 × 1.609 = 241.4 km/h).
        Assert.Equal(("219", "241"), (Shown(shown, Displays + "_carry"), Shown(shown, Displays + "_ballSpeed")));
    }
}

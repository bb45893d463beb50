/*
 * Plays the challenges on the game runner from typed lines and checks their screens and the shots
 * they store. SignedUp and Friends build the runs: each registers through the run's first program
 * and then switches Program to GameRunner.dll, and Friends goes back to Host.dll in between to add
 * bob as amy's friend. Multiplayer and Shots build line lists that a test joins and hands to Play.
 * Each `show` adds a scene listing, which the tests cut apart on "\nscene ", and run.Query reads
 * the Shot table from the same data folder.
 */
using System.Linq;
using Xunit;

/// <summary>
/// The challenges (long drive, closest to pin, target practice) behind the device check: the options' pages, the players
/// of a single player, multiplayer or event game, typed shots scored for the player whose turn it is, and the leaderboard
/// at the end; what they store is read from the data folder.
/// </summary>
[Collection("Player")]
public class ChallengeTests : OnlineTests
{
    private const string Password = "Secret123!";
    private const string Buttons = "ChallengeOptions/_anchors/_commonBtnsState/";
    private const string Players = "ChallengeOptions/_anchors/_numPlayersPanel/_playerSelection/";
    private const string EventName = "ChallengeOptions/_anchors/_eventNamePanel/";
    private const string Event = "ChallengeLeaderboard/_panelEvent/";
    private const string Ranks = "ChallengeLeaderboard/_recordsPanel/_rankItemMaster(Clone)";

    // amy, signed in.
    private HostRun SignedUp()
    {
        HostRun run = Online();
        run.Run(AccountTests.RegistrationLines("amy", Password));
        // The registration lines go through the program the run starts with, so the switch to the
        // game runner has to come after them.
        run.Program = "GameRunner.dll";
        return run;
    }

    // amy, signed in, with bob among her friends (the players a multiplayer game offers).
    private HostRun Friends()
    {
        // bob's account is made first, in a run of its own, so that amy's friend request has an
        // account to find.
        Online().Run(AccountTests.RegistrationLines("bob", Password));
        HostRun run = SignedUp();
        // The friend request is made on Host.dll, and then the run is switched back so that Play
        // drives the game.
        run.Program = "Host.dll";
        run.Run(AccountTests.AddFriend("bob", Password));
        run.Program = "GameRunner.dll";
        return run;
    }

    // amy and bob take turns; SETTINGS are clicked on the settings page before the start.
    private static string[] Multiplayer(string game, params string[] settings) => new[]
        {
            "game " + game, "press ChallengeOptions.DoMPGameOptions", "pick " + Players + "_playerDropdowns1 AMY", "pick " + Players + "_playerDropdowns2 BOB",
            "click " + Buttons + "_nextBtn", "click " + Buttons + "_nextBtn"
        }.Concat(settings).Concat(new[] { "click " + Buttons + "_startGameBtn", "seconds 3" }).ToArray();

    // Each shot (carry and offline yards) flies, rolls and is watched before the next ball is teed; then the leaderboard.
    private static string[] Shots(params (int carry, int offline)[] shots) => shots
        .SelectMany(shot => new[] { "shot ballSpeed=140 launchAngle=15 backSpin=4000 carry=" + shot.carry + " offline=" + shot.offline + " height=30", "seconds 12" })
        .Concat(new[] { "seconds 5", "show" }).ToArray();

    // Three rounds of long drives: bob's longest is the longest, amy's add up to more; bob's last is out of bounds.
    private static readonly (int, int)[] Drives = { (250, 3), (240, 0), (200, 0), (260, -5), (220, 0), (230, 70) };

    private static string LastShow(string output) => output.Split("\nscene ").Last();

    [Fact]
    public void LongDriveScoresEachPlayersDrivesAndTopScoreRanksByTheLongest()
    {
        HostRun run = Friends();

        // There are two Shots lists, so there are two shows. shows[1] comes after amy's 250 and
        // bob's 240. shows[2] comes at the end of all six drives and holds the leaderboard.
        string output = Play(run, Multiplayer("LongDrive").Concat(Shots(Drives.Take(2).ToArray())).Concat(Shots(Drives.Skip(2).ToArray())).ToArray());
        // Putting "\n" in front lets a show at the very start of the output split as well, so
        // shows[k] is the k-th show and shows[0] is what came before the first one.
        string[] shows = ("\n" + output).Split("\nscene ");

        Assert.Contains("_miniScoreBoardManager/_rows1/_columns1 = AMY", shows[1]);
        Assert.Contains("_miniScoreBoardManager/_rows2/_columns2 = 257 yds", shows[1]);
        Assert.Contains("_scoringModeHeader = Scoring: Top Score", shows[2]);
        Assert.Contains("_winnerPlayerTxt = Winner: BOB", shows[2]);
        Assert.Contains(Ranks + "#2/_pinDistanceTxt = 279 yds", shows[2]);
        Assert.Contains(Ranks + "#3/_playerNameTxt = AMY", shows[2]);
        // Turns alternate starting with AMY, and each shot is stored with the player whose turn it
        // was. Ordering by id gives the play order.
        Assert.Equal("AMY,BOB,AMY,BOB,AMY,BOB", run.Query("select group_concat(eventPlayer) from (select eventPlayer from Shot order by id)"));
        // Shot 6 is bob's third drive, (230, 70), and it is stored with a score of 0.
        Assert.Equal(0.0, run.Query("select score from Shot where id = 6"));
    }

    [Fact]
    public void CumulativeScoringRanksTheSameDrivesByTheirSum()
    {
        HostRun run = Friends();

        // The switch on the settings page sets cumulative scoring for the same six drives. amy's
        // carries of 250, 200 and 220 add up to 670, against bob's 240 and 260 plus a drive scored
        // 0.
        string output = Play(run, Multiplayer("LongDrive", "click ChallengeOptions/_anchors/_longDriveSettingsMulti/_scoringModeSwitch").Concat(Shots(Drives)).ToArray());

        Assert.Contains("_scoringModeHeader = Scoring: Cumulative", LastShow(output));
        Assert.Contains("_winnerPlayerTxt = Winner: AMY", LastShow(output));
        Assert.Contains(Ranks + "#2/_pinDistanceTxt = 716 yds", LastShow(output));
    }

    [Fact]
    public void TargetPracticeAddsEachPlayersRingPoints()
    {
        // Turns alternate starting with amy. She hits (150, 3), (155, 15) and (160, 25), and bob
        // hits (140, 0), (100, -5) and (100, 0).
        string output = Play(Friends(), Multiplayer("Bullseye").Concat(Shots((150, 3), (140, 0), (155, 15), (100, -5), (160, 25), (100, 0))).ToArray());

        Assert.Contains("_winnerPlayerTxt = Winner: AMY", LastShow(output));
        Assert.Contains(Ranks + "#2/_pinDistanceTxt = 150 pts", LastShow(output));
        Assert.Contains(Ranks + "#3/_pinDistanceTxt = 100 pts", LastShow(output));
    }

    [Fact]
    public void AClosestToPinEventTakesTypedPlayersAndRanksTheClosest()
    {
        // amy plays alone. The event's players are typed on the leaderboard panel, not chosen from
        // her friends.
        HostRun run = SignedUp();

        string output = Play(run, new[]
        {
            "game ClosestToPin", "press ChallengeOptions.DoEventGameOptions", "click " + Buttons + "_nextBtn", "show",
            "type " + EventName + "_inputFieldEventName Club Day", "click " + EventName + "_toggleEventEmail", "click " + Buttons + "_nextBtn",
            "click " + Buttons + "_startGameBtn", "seconds 3", "type " + Event + "_eventPlayerNameInput Ann Lee", "click " + Event + "_startNewEventPlayer", "show",
            "type " + Event + "_eventPlayerEmailInput ann@example.com", "click " + Event + "_startNewEventPlayer", "seconds 3"
        }.Concat(Shots((150, 3), (140, 0), (155, 1))).Concat(new[]
        {
            "type " + Event + "_eventPlayerNameInput Sam", "type " + Event + "_eventPlayerEmailInput sam@example.com", "click " + Event + "_startNewEventPlayer", "seconds 3"
        }).Concat(Shots((150, 20), (157, 0), (145, 0))).ToArray());
        // shows[1] is taken before an event name is typed. shows[2] comes after "Ann Lee" was
        // started with no email, once the email toggle had been clicked, and its count is still 0.
        // LastShow follows both players' three shots.
        string[] shows = ("\n" + output).Split("\nscene ");

        Assert.Contains(Buttons + "_nextBtn (disabled)", shows[1]);
        Assert.Contains(Event + "_eventCountPlayersText = 0", shows[2]);
        Assert.Contains(Event + "_eventHeader = Club Day - Closest to the Pin Challenge", LastShow(output));
        Assert.Contains(Event + "_eventCountPlayersText = 2", LastShow(output));
        Assert.Contains(Event + "_eventScrollItemView(Clone)/_playerNameTxt = Ann Lee", LastShow(output));
        Assert.Contains(Event + "_eventScrollItemView(Clone)/_pinDistanceTxt = 9'6\"", LastShow(output));
        Assert.Contains(Event + "_eventScrollItemView(Clone)#2/_playerNameTxt = Sam", LastShow(output));
        // The email typed for the first event player is stored on the first shot.
        Assert.Equal("ann@example.com", run.Query("select eventPlayerEmail from Shot where id = 1"));
    }

    [Fact]
    public void ALoggedOutPlayerStartsASinglePlayerChallengeAtTheSlidersStartDistance()
    {
        // This HostRun is made directly, with no Online call and no registration, so the player is
        // not signed in.
        string output = Play(new HostRun { Program = "GameRunner.dll" }, "game LongDrive", "press ChallengeOptions.DoSPGameOptions", "show");

        Assert.Contains("_longDriveSettings/_distanceSlider/_distanceTxt = 155", output);
    }

    [Fact]
    public void ASinglePlayersSessionsAreRankedAmongTheTopScores()
    {
        HostRun run = SignedUp();
        // The same four lines start each single-player session. Both sessions use one data folder,
        // so the second session's leaderboard ranks shots from both.
        string[] single = { "game LongDrive", "press ChallengeOptions.DoSPGameOptions", "click " + Buttons + "_startGameBtn", "seconds 3" };

        Play(run, single.Concat(Shots((200, 0), (210, 0), (205, 0))).ToArray());
        string output = Play(run, single.Concat(Shots((250, 0), (180, 0), (190, 0))).ToArray());

        Assert.Contains(Ranks + "#2/_pinDistanceTxt = 268 yds", LastShow(output));
        Assert.Contains(Ranks + "#3/_pinDistanceTxt = 224 yds", LastShow(output));
    }
}

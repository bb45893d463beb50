/*
 * Plays the driving range's practice area in the game runner after an account is registered in the
 * same data folder. It checks the HUD labels that each show prints and the shots stored in the
 * run's database. SignedUp registers under the host and only then switches Program to
 * GameRunner.dll. The tests reach the settings view either through its HUD button, which the
 * membership check guards, or by pressing the view's Show handler directly. They then apply greens
 * or fairways and type shots.
 */
using Xunit;

/// <summary>
/// The practice area of the driving range: its settings button stays behind the membership check, and behind it
/// greens and fairways judge typed shots.
/// </summary>
[Collection("Player")]
public class PracticeAreaTests : OnlineTests
{
    private const string Settings = "PracticeAreaSettingsView/";
    private HostRun SignedUp()
    {
        HostRun run = Online();
        run.Run(AccountTests.RegistrationLines("amy", "Secret123!"));
        run.Program = "GameRunner.dll";
        return run;
    }

    [Fact]
    public void TheSettingsButtonShowsTheUpgradeWindowWithoutMembership()
    {
        // Going through the HUD button, not the Show handler, leads to the upgrade window.
        string output = SignedUp().Run("game Practice", "click GameSceneUIController/_practiceAreaHudView/SettingsButton", "show");

        Assert.Contains("UIData/Ui/Header = Membership Required", output);
        Assert.DoesNotContain("[PracticeAreaSettingsView]", output);
    }

    [Fact]
    public void FairwaysJudgeShotsIntoThePerformanceAndGreensStoreTheSlidersTargetDistance()
    {
        HostRun run = SignedUp();

        // The straight 190-yard fairway shot counts as a hit, and the one 40 yards offline counts
        // as a miss. The show after them gives one of each. The replay delete then removes the
        // miss before the performance toggle is opened.
        string fairways = run.Run("game Practice", "press PracticeAreaSettingsView.Show", "click " + Settings + "_fairwaysButton",
            "click " + Settings + "_fairwaySettings/_applyButton",
            "shot ballSpeed=130 launchAngle=14 backSpin=3500 carry=190 height=28", "seconds 12",
            "shot ballSpeed=130 launchAngle=14 backSpin=3500 carry=190 offline=40 height=28", "seconds 12", "show",
            "click GameSceneCompositionRoot/_replayDeleteView/_deleteButton", "press PracticeAreaSettingsView.Show", "click " + Settings + "_fairwaysButton",
            "click " + Settings + "_fairwaySettings/_performanceToggle", "show");
        // The first greens shot rests on the 155-yard green, the second 70 yards to its side.
        string greens = run.Run("game Practice", "press PracticeAreaSettingsView.Show", "click " + Settings + "_greensButton",
            "click " + Settings + "_pgSettings/_applyButton", "shot ballSpeed=100 launchAngle=20 backSpin=7000 carry=152 height=25", "seconds 12",
            "shot ballSpeed=100 launchAngle=20 backSpin=7000 carry=152 offline=70 height=25", "seconds 12", "show");

        // Piece 1 is the show after both fairway shots, and piece 2 is the show on the performance
        // view after the delete.
        string[] shows = ("\n" + fairways).Split("\nscene ");
        Assert.Contains("_practiceAreaHudView/HeaderLabel = Fairways", shows[1]);
        Assert.Contains("_practiceAreaHudView/HitsLabel = 1", shows[1]);
        Assert.Contains("_practiceAreaHudView/MissesLabel = 1", shows[1]);
        // Deleting the missed shot leaves one hit in the running performance.
        Assert.Contains("_performanceContent/_itemViewPrefab(Clone)/ShotsLabel = 1", shows[2]);
        Assert.Contains("_performanceContent/_itemViewPrefab(Clone)/AccuracyLabel = 100", shows[2]);
        Assert.Contains("_practiceAreaHudView/HeaderLabel = Practice Greens", greens);
        Assert.Contains("_practiceAreaHudView/DistanceLabel = 155 yds", greens);
        Assert.Contains("_practiceAreaHudView/HitsLabel = 1", greens);
        Assert.Contains("_practiceAreaHudView/MissesLabel = 1", greens);
        // Non-deleted shots in id order give score and target distance for each. The fairway hit
        // is 1 with no target (0.0), the greens hit is 1 at 155, and the greens miss is 0 at 155.
        // The deleted fairway miss drops out.
        Assert.Equal("1:0.0,1:155.0,0:155.0", (string)run.Query("select group_concat(challengeScoreDetail || ':' || targetDistance) from (select * from Shot where isDeleted = 0 order by id)"));
    }

    [Fact]
    public void TheChosenGreenAndFairwayAreThePlayedFields()
    {
        // The hard target size and its second field are chosen for greens, and the medium tab's
        // second field for fairways. A show follows each apply.
        string output = Play(SignedUp(), "game Practice", "press PracticeAreaSettingsView.Show", "click " + Settings + "_greensButton",
            "click " + Settings + "_pgSettings/_hardTargetSizeToggle", "click " + Settings + "_pgSettings/_hard2Toggle", "click " + Settings + "_pgSettings/_applyButton", "show",
            "press PracticeAreaSettingsView.Show", "click " + Settings + "_fairwaysButton", "click " + Settings + "_fairwaySettings/_mediumTabToggle",
            "click " + Settings + "_fairwaySettings/_med2Toggle", "click " + Settings + "_fairwaySettings/_applyButton", "show");

        string[] shows = ("\n" + output).Split("\nscene ");
        Assert.Contains("_practiceAreaHudView/FieldNameLabel = 8 - Hard", shows[1]);
        Assert.Contains("_practiceAreaHudView/FieldNameLabel = 5 - Medium", shows[2]);
    }
}

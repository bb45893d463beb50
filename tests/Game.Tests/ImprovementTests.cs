using System.Linq;
using Xunit;

/// <summary>
/// The game improvement modes (bag mapping, wedge matrix, skills assessment) behind the device check, played on typed
/// shots to their results; what they store is read from the data folder.
/// </summary>
[Collection("Player")]
public class ImprovementTests : OnlineTests
{
    private const string Panel = "ClubSelectionPanel/";
    private const string Presets = "_presetsView/";
    // A shot flies, rolls and is watched before the next ball is teed.
    private const string BallAtRest = "seconds 12";
    /// <summary>
    /// Registration has to run while Program is still the host. Setting GameRunner.dll any earlier
    /// would send the registration lines to the runner.
    /// </summary>
    private HostRun Game(bool signedUp)
    {
        HostRun run = Online();
        if (signedUp)
            run.Run(AccountTests.RegistrationLines("amy", "Secret123!"));
        run.Program = "GameRunner.dll";
        return run;
    }

    /// <summary>
    /// Carry and offline are spread one below to one above the given value, so their mean is that
    /// value. Shots(3, 240, -5) gives carries 239, 240 and 241, offlines -6, -5 and -4, and ball
    /// speed 150 (240 / 2 + 30, integer division). Each shot is followed by BallAtRest, so there
    /// are six lines in all.
    /// </summary>
    private static string[] Shots(int count, int carry, int offline) => Enumerable.Range(0, count)
        .SelectMany(i => new[] { "shot ballSpeed=" + (carry / 2 + 30) + " launchAngle=20 backSpin=6000 carry=" + (carry + i - 1) + " offline=" + (offline + i - 1) + " height=25", BallAtRest })
        .ToArray();

    /// <summary>
    /// Returns the text after the last "\nscene " marker, which is the closing show. With no
    /// marker, Split leaves one piece, so the whole output comes back.
    /// </summary>
    private static string LastShow(string output) => output.Split("\nscene ").Last();

    [Fact]
    public void BagMappingRefusesASetupWithoutClubsThenMapsTwoClubsAndStoresTheSessionAndThePreset()
    {
        const string setup = "BagMappingSetupView/";
        HostRun run = Game(signedUp: true);

        // The first apply comes before any club is chosen and must be refused, so the first show
        // still finds the setup view. The preset is saved before the second apply, and then two
        // points of three shots each follow, each closed by waits and a show.
        string output = Play(run, new[]
        {
            "game BagMapping", "click " + setup + "_applyButton", "show",
            "pick " + setup + "_numberOfClubsPopup 2", "pick " + setup + "_shotsPerPointPopup 3",
            "click " + setup + "_clubsPopups1", "click " + Panel + "_woodClubButtons1", "click " + setup + "_clubsPopups2", "click " + Panel + "_ironClubButtons7",
            "click " + setup + Presets + "_savePresetButton", "type " + setup + Presets + "_presetNameInput Two", "click " + setup + Presets + "_saveButton",
            "click " + setup + "_applyButton"
        }.Concat(Shots(3, 240, -5)).Concat(new[] { "seconds 4", "show", "seconds 8" }).Concat(Shots(3, 160, 3)).Concat(new[] { "seconds 5", "show" }).ToArray());
        // The leading newline lets a header on the first output line split too. Index 0 holds what
        // comes before the first show.
        string[] shows = ("\n" + output).Split("\nscene ");

        Assert.Contains("[BagMappingSetupView]", shows[1]);
        Assert.Contains("[BagMappingNextPointPopupView]", shows[2]);
        // The two points average 240 and 160 yards of carry, so their single gap is 240 - 160 =
        // 80.
        Assert.Contains("_sideFinalOverview/_avgGapValue = 80.0 yds", shows[3]);
        Assert.Contains("_sideFinalOverview/_closestGapClubs = (7i - Driver)", shows[3]);
        // The subquery picks the activity with no parent, and two child activities hang under it.
        // The shot table holds six rows: two points of three shots.
        Assert.Equal(2L, run.Query("select count(*) from Activity where parentActivityId = (select id from Activity where parentActivityId is null)"));
        Assert.Equal(6L, run.Query("select count(*) from Shot"));
        string settings = (string)run.Query("select settings from User");
        Assert.Contains("\"LastGameSettings\":{\"PresetName\":\"Two\",\"ShotsPerPoint\":3", settings);
    }

    [Fact]
    public void WedgeMatrixKeepsAGuestsPresetAndFillsTheMatrixPerClubAndSwing()
    {
        const string setup = "WedgeMatrixSetupView/";
        HostRun run = Game(signedUp: false);
        // This first run is a guest's and only saves the preset "Short". The next run, in the same
        // folder, loads it from the dropdown.
        Play(run, "game WedgeMatrix", "pick " + setup + "_numberOfClubsPopup 2", "pick " + setup + "_numberOfSwingTypesPopup 1",
            "pick " + setup + "_shotsPerPointPopup 3", "click " + setup + Presets + "_savePresetButton",
            "type " + setup + Presets + "_presetNameInput Short", "click " + setup + Presets + "_saveButton");

        string output = Play(run, new[]
        {
            "game WedgeMatrix", "pick " + setup + Presets + "_presetDropdown Short", "show", "click " + setup + "_applyButton",
            "click WedgeMatrixNextPointPopupView/_proceedButton"
        }.Concat(Shots(3, 90, 2)).Concat(new[] { "seconds 4", "click WedgeMatrixNextPointPopupView/_proceedButton" }).Concat(Shots(3, 110, -3))
            .Concat(new[] { "seconds 5", "show" }).ToArray());

        // Both captions come from the show taken before apply, so they can only have come from the
        // loaded preset.
        Assert.Contains(setup + "_numberOfClubsPopup/m_CaptionText = 2", ("\n" + output).Split("\nscene ")[1]);
        Assert.Contains(setup + "_shotsPerPointPopup/m_CaptionText = 3", ("\n" + output).Split("\nscene ")[1]);
        string results = LastShow(output);
        Assert.Contains("_overallResults/_club1 = LW", results);
        // Shots(3, 90, 2) averages 90 yards of carry for the first club's quarter swing, and
        // Shots(3, 110, -3) averages 110 for the second club's. With one swing type chosen, the
        // full swing stays empty as "--".
        Assert.Contains("_overallResults/_club1/OneQuarter/Value = 90", results);
        Assert.Contains("_overallResults/_club2 = SW", results);
        Assert.Contains("_overallResults/_club2/OneQuarter/Value = 110", results);
        Assert.Contains("_overallResults/_club2/Full/Value = --", results);
    }

    [Fact]
    public void SkillsAssessmentScoresEveryTargetAndStoresTheSession()
    {
        const string proceed = "click BagMappingNextPointPopupView/_proceedButton";
        HostRun run = Game(signedUp: true);
        var lines = new[] { "game SkillsAssessment", proceed }.ToList();
        // Every target gets three shots whose carries are the target minus one, the target and the
        // target plus one, all with offlines -1, 0 and 1, and then a proceed click.
        foreach (int target in new[] { 50, 75, 100, 125, 150 })
            lines.AddRange(Shots(3, target, 0).Concat(new[] { "seconds 4", proceed }));

        string output = run.Run(lines.Concat(new[] { "show" }).ToArray());

        string results = LastShow(output);
        foreach (int target in new[] { 50, 75, 100, 125, 150 })
            Assert.Contains("/TargetDistance = " + target + ".0", results);
        // Shots within a yard of every target leave no target at 0% green accuracy and bring the
        // overall accuracy to 100.
        Assert.DoesNotContain("/GreenAccuracy = 0%", results);
        Assert.Contains("_finalOverview/_accuracyLabel = 100", results);
        // Five targets times three shots give the 15 stored shots with a target distance.
        Assert.Equal(15L, run.Query("select count(*) from Shot where targetDistance > 0"));
    }
}

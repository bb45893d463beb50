/*
 * Plays games on GameRunner.dll, then opens the history on Host.dll and checks what it lists and
 * what it exports. Played registers amy, plays each line list as its own Play on the game runner,
 * and leaves the run on Host.dll. Shot, Club, Point and the static lists build those line lists.
 * Exported reads back every file of one kind from the data folder's Export folder and turns PDFs
 * into text, so report rows can be matched as single lines. The history lists the latest session
 * first, so _historyItem1 is the last game played.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The session history, stats and shot history of what typed shots stored, and the exports: the shot history's CSV and
/// PDF, the improvement modes' reports and the event leaderboard, read back from the data folder's Export folder.
/// </summary>
[Collection("Player")]
public class HistoryTests : OnlineTests
{
    private const string History = "SessionHistoryView/";
    private const string Shots = "ShotHistoryView/_tableView/_shotHistoryClubViewPrefab(Clone)";
    private static readonly string[] OpenHistory = { "click MainMenuUIController/_profileButton", "click PlayerProfileView/_historyButton", "seconds 2" };

    // amy, signed in, with a game or more played: the game runner's lines, then the program's.
    private HostRun Played(params string[][] games)
    {
        HostRun run = Online();
        // Registration runs under the run's first program, so it has to come before Program is
        // switched.
        run.Run(AccountTests.RegistrationLines("amy", "Secret123!"));
        run.Program = "GameRunner.dll";
        // Each list gets its own Play call, and every game is stored in the same data folder.
        foreach (string[] game in games)
            Play(run, game);
        run.Program = "Host.dll";
        return run;
    }

    /// <summary>
    /// Each shot is followed by twelve seconds so the ball can fly and roll before the next line.
    /// The ball speed is 140 unless one is given.
    /// </summary>
    private static string[] Shot(int carry, int offline, int ballSpeed = 140) =>
        new[] { "shot ballSpeed=" + ballSpeed + " launchAngle=15 backSpin=4000 carry=" + carry + " offline=" + offline + " height=30", "seconds 12" };

    // A practice: a driver, then two 7 irons, chosen on the HUD's club button.
    private static readonly string[] Practice = new[] { "game Practice" }.Concat(Club("_woodClubButtons1")).Concat(Shot(240, -5, 150))
        .Concat(Club("_ironClubButtons7")).Concat(Shot(150, 3, 110)).Concat(Shot(160, 0, 115)).ToArray();

    /// <summary>
    /// The HUD's club button opens the popup, and the named button picks the club. The club stays
    /// chosen for the shots that follow, as Practice relies on for its two 7 iron shots.
    /// </summary>
    private static string[] Club(string button) =>
        new[] { "click GameSceneUIController/_clubPopUpManager/_clubButton", "click ClubSelectionPopup/ClubSelectionPanel/" + button };

    private static string LastShow(string output) => output.Split("\nscene ").Last();

    // The exported files of a kind, as text (a PDF through pdftotext, as laid out, with one space between the words of a line).
    private static string Exported(HostRun run, string pattern) => string.Join("\n", Directory.GetFiles(Path.Combine(run.DataPath, "Export"), pattern).Select(file =>
    {
        // Files that are not PDFs, such as the CSV exports, are read as plain text.
        if (!file.EndsWith(".pdf"))
            return File.ReadAllText(file);
        // pdftotext with -layout keeps each table row on one line, and "-" sends the text to
        // standard output. Runs of spaces are then cut to one, so a row reads as "\n 3 161 10 171
        // 4.0 Center\n". Directory.GetFiles throws if the Export folder does not exist.
        using (Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + file + "\" -") { RedirectStandardOutput = true, RedirectStandardError = true }))
            return Regex.Replace(pdftotext.StandardOutput.ReadToEnd(), " +", " ");
    }));

    [Fact]
    public void TheHistoryListsEachKindOfSessionWithItsShotsLeaderboardAndStats()
    {
        // A single-player long drive of three driver shots with carries of 250, 240 and 230.
        // Practices and challenges are listed under separate toggles, so the first list holds only
        // the practice, with its three shots on two clubs.
        string[] longDrive = new[] { "game LongDrive", "press ChallengeOptions.DoSPGameOptions", "click ChallengeOptions/_anchors/_commonBtnsState/_startGameBtn", "seconds 3" }
            .Concat(Club("_woodClubButtons1")).Concat(Shot(250, 3)).Concat(Shot(240, 0)).Concat(Shot(230, 0)).ToArray();
        HostRun run = Played(Practice, longDrive);

        string output = Play(run, OpenHistory.Concat(new[] { "show", "click " + History + "_historyItem1", "seconds 2", "show", "key Escape",
            "click " + History + "_challengesToggle", "seconds 2", "click " + History + "_historyItem1/_ldButton", "seconds 1", "show",
            "press UIStatsManager.ShowWindow true", "show" }).ToArray());
        string[] shows = ("\n" + output).Split("\nscene ");

        Assert.Contains(History + "_historyItem1/_shots = 3", shows[1]);
        Assert.Contains(History + "_historyItem1/_clubs = 2", shows[1]);
        Assert.DoesNotContain(History + "_historyItem2", shows[1]);
        Assert.Contains("_historyHeaderLabel = Practice: ", shows[2]);
        Assert.Contains(Shots + "/_shotHistoryLeftRowItem/_headerView/_clubNameLabel = Driver", shows[2]);
        // The second club table is the 7 iron's, and its second row is the shot with a carry of
        // 160.
        Assert.Contains(Shots + "#2/_shotHistoryRowPrefab(Clone)#2/_carry = 160", shows[2]);
        Assert.Contains("_shotItemMaster(Clone)#3/_shotScoreTxt = 246", shows[3]);
        Assert.Contains("_scoringModeHeader = Scoring: Top Score", shows[3]);
        // The stats window counts one practice, one challenge and two sessions overall.
        Assert.Contains("UIStatsManager/practiceLabel1 = 1", shows[4]);
        Assert.Contains("UIStatsManager/challengeLabels1 = 1", shows[4]);
        Assert.Contains("UIStatsManager/overallLabels1 = 2", shows[4]);
    }

    [Fact]
    public void TheGamesShotHistoryShowsSelectedShotsAndExportsThemAsPdfAndCsv()
    {
        // Played with no games only registers amy. The run is then switched to the game runner.
        HostRun run = Played();
        run.Program = "GameRunner.dll";
        const string export = "ShotsHistoryExportView/";

        // In a game with no shots yet, the shot history's export button is disabled.
        string empty = Play(run, "game Practice", "click GameSceneUIController/_hudView/_pauseButton", "click PauseMenu/_historyButton", "seconds 2", "show");
        // Select all is clicked on the 7 iron's table (#2) and then on the driver's, so the graph
        // lists the 7 iron first. Two exports follow, the second after the type toggle is clicked.
        // Then the 7 iron is deselected on the table tab.
        string output = Play(run, Practice.Concat(new[]
        {
            "click GameSceneUIController/_hudView/_pauseButton", "click PauseMenu/_historyButton", "seconds 2", "click " + Shots + "#2/_shotHistoryLeftRowItem/_headerView/_selectAllButton",
            "click " + Shots + "/_shotHistoryLeftRowItem/_headerView/_selectAllButton", "click ShotHistoryView/_graphTabToggle", "show",
            "click ShotHistoryView/_exportButton", "type " + export + "_notesInput Windy day",
            "click " + export + "_exportButton", "seconds 3", "click ShotHistoryView/_exportButton", "click " + export + "_exportTypeToggle",
            "click " + export + "_exportButton", "seconds 3", "click ShotHistoryView/_tableTabToggle",
            "click " + Shots + "#2/_shotHistoryLeftRowItem/_headerView/_selectAllButton", "click ShotHistoryView/_graphTabToggle", "show"
        }).ToArray());

        Assert.Contains("ShotHistoryView/_exportButton (disabled)", empty);
        const string selected = "_graphView/_selectedShotsView/_selectedShotsView(Clone)";
        string[] shows = ("\n" + output).Split("\nscene ");
        Assert.Contains(selected + "/_clubView/_clubName = 7i", shows[1]);
        Assert.Contains(selected + "/_shotViewPrefab(Clone)#2/_shotDistance = 169 yds", shows[1]);
        Assert.Contains(selected + "#2/_clubView/_clubName = Driver", shows[1]);
        // The 7 iron deselected, its header goes.
        Assert.DoesNotContain(selected + "/_clubView/_clubName", LastShow(output));
        Assert.Contains(selected + "#2/_clubView/_clubName = Driver", LastShow(output));
        // The output records explorer.exe being asked to show a file whose name starts with
        // Export_ShotsHistory_ in the Export folder.
        Assert.Contains("explorer.exe: shows " + Path.Combine(run.DataPath, "Export", "Export_ShotsHistory_"), output);
        string pdf = Exported(run, "*.pdf");
        Assert.Contains("Player: AMY", pdf);
        Assert.Contains("Windy day", pdf);
        Assert.Contains("169", pdf);
        string csv = Exported(run, "*.csv");
        // This row is the 7 iron's second shot as typed: ball speed 115, launch angle 15.0, spin
        // 4000, offline 0 and carry 160. The driver's Avg row is the average of a single shot, so
        // it repeats the typed 150, -5 and 240.
        Assert.Contains("7i 1/4 SWING,2,R,115,15.0,4000,0,0.0,0,160,9,169", csv);
        Assert.Contains("Driver 1/4 SWING,Avg,,150,15.0,4000,0,0.0,-5,240,17,257", csv);
    }

    // Three shots around a carry and an offline.
    private static string[] Point(int carry, int offline) => Enumerable.Range(0, 3).SelectMany(i => Shot(carry + i - 1, offline + i - 1, carry / 2 + 30)).ToArray();

    // A bag mapping of a driver and a 7 iron, three shots each, set up.
    private static readonly string[] BagMapping =
    {
        "game BagMapping", "pick BagMappingSetupView/_numberOfClubsPopup 2", "pick BagMappingSetupView/_shotsPerPointPopup 3", "click BagMappingSetupView/_clubsPopups1",
        "click ClubSelectionPanel/_woodClubButtons1", "click BagMappingSetupView/_clubsPopups2", "click ClubSelectionPanel/_ironClubButtons7", "click BagMappingSetupView/_applyButton"
    };

    [Fact]
    public void ABagMappingLeftAfterItsFirstClubShowsAndExportsItsResultsInMetres()
    {
        // Point(240, -5) gives carries of 239, 240 and 241, offlines of -6, -5 and -4, and a ball
        // speed of 240 / 2 + 30 = 150 for each shot. Only the driver's point is played, so the
        // mapping stops after the first of its two clubs.
        HostRun run = Played(BagMapping.Concat(Point(240, -5)).ToArray());
        GameServer.ServerStandIn.SetMetricUnits("amy");

        string output = Play(run, OpenHistory.Concat(new[]
        {
            "click " + History + "_gameImprovementToggle", "seconds 2", "click " + History + "_historyItem1/_bmButton", "seconds 2", "show",
            "click BagMappingResultsView/_exportButton", "seconds 15"
        }).ToArray());

        // One club gives no gap, and the averages row is in metres like the shots' rows (15, 15 and 16 m of roll).
        Assert.Contains("BagMappingResultsView/_sideFinalOverview/_avgGapValue = 0.0 m", output);
        // The average carry of 240 yards and offline of -5 yards come out as 219 m and -4.6 m (×
        // 0.9144).
        Assert.Contains("\n Avg 219 15 234 -4.6 Center\n", Exported(run, "Export_BM_*.pdf"));
    }

    [Fact]
    public void TheImprovementModesResultsInTheHistoryWriteTheirReports()
    {
        // `next` is the bag mapping's proceed button, and it is clicked between the skills
        // assessment's targets.
        const string wedgeMatrix = "WedgeMatrixSetupView/", next = "click BagMappingNextPointPopupView/_proceedButton";
        // The driver's point is played, then twelve seconds pass, then the 7 iron's Point(160, 3),
        // with carries of 159 to 161 and offlines of 2 to 4.
        string[] bag = BagMapping.Concat(Point(240, -5)).Concat(new[] { "seconds 12" }).Concat(Point(160, 3)).ToArray();
        // Two clubs with one swing type and three shots per point. The second point, Point(110,
        // -3), belongs to the second club.
        string[] wedges = new[]
        {
            "game WedgeMatrix", "pick " + wedgeMatrix + "_numberOfClubsPopup 2", "pick " + wedgeMatrix + "_numberOfSwingTypesPopup 1",
            "pick " + wedgeMatrix + "_shotsPerPointPopup 3", "click " + wedgeMatrix + "_applyButton", "click WedgeMatrixNextPointPopupView/_proceedButton"
        }.Concat(Point(90, 2)).Concat(new[] { "seconds 4", "click WedgeMatrixNextPointPopupView/_proceedButton" }).Concat(Point(110, -3)).ToArray();
        // There are five targets from 50 to 150, with three shots around each and no offline, for
        // 15 shots in all. The newest history item counts those 15 shots.
        string[] skills = new[] { "game SkillsAssessment", next }
            .Concat(new[] { 50, 75, 100, 125, 150 }.SelectMany(target => Point(target, 0).Concat(new[] { "seconds 4", next }))).ToArray();
        // Because of this play order, the history lists the skills assessment as item 1, the wedge
        // matrix as item 2 and the bag mapping as item 3.
        HostRun run = Played(bag, wedges, skills);

        string output = Play(run, OpenHistory.Concat(new[]
        {
            "click " + History + "_gameImprovementToggle", "seconds 2", "show", "click " + History + "_historyItem3/_bmButton", "seconds 2",
            "click BagMappingResultsView/_exportButton", "seconds 15", "key Escape", "click " + History + "_historyItem2/_wmButton", "seconds 2",
            "click WedgeMatrixResultsView/_exportButton", "seconds 15", "key Escape", "click " + History + "_historyItem1/_saButton", "seconds 2", "show",
            "click SkillAssessmentPerformanceView/_pdfExportButton", "seconds 20"
        }).ToArray());

        Assert.Contains(History + "_historyItem1/_shots = 15", output);
        // The skills assessment shows the numbers the game showed: its last target's distance to the pin, a hit.
        const string overview = "SkillAssessmentPerformanceView/_finalOverview/_shotInfos5/";
        Assert.Contains(overview + "DistanceToPin = 25.8", LastShow(output));
        Assert.Contains(overview + "LongShort = +8.6", LastShow(output));
        Assert.Contains(overview + "GreenAccuracy = 100%", LastShow(output));
        Assert.Contains("explorer.exe: shows " + Path.Combine(run.DataPath, "Export", "Export_SA_"), output);
        string bagReport = Exported(run, "Export_BM_*.pdf");
        Assert.Contains("80.0", bagReport);
        Assert.Contains("160 yds", bagReport);
        // The 7 iron's table: its headers, third shot and average, each on a line of its own.
        Assert.Contains("\n Shot Carry Roll Total Offline Shape\n", bagReport);
        // The third shot of Point(160, 3) has a carry of 161 and an offline of 4. The averages of
        // 160 and 3.0 are the point's middle values.
        Assert.Contains("\n 3 161 10 171 4.0 Center\n", bagReport);
        Assert.Contains("\n Avg 160 9 169 3.0 Center\n", bagReport);
        string wedgeReport = Exported(run, "Export_WM_*.pdf");
        Assert.Contains("Club 2 of 2: SW", wedgeReport);
        // The SW row holds the second point's carry of 110, and the offline tendency holds its -3.
        Assert.Contains("\nSW 110 0 0 0\n", wedgeReport);
        Assert.Contains("\nOffline Tendency -3 0 0 0\n", wedgeReport);
        string skillsReport = Exported(run, "Export_SA_*.pdf");
        // The fifth target's row, the targets' average, and the fifth target's third shot.
        Assert.Contains("\n 5 150.0 25.8 100% 3.1 +0.1 +0.0 +8.6\n", skillsReport);
        // 100.0 is the mean of the five targets: 50, 75, 100, 125 and 150.
        Assert.Contains("\n Avg 100.0 14.4 100% 3.1 +3.6 +0.0 +4.7\n", skillsReport);
        Assert.Contains("\n 3 29.1 +1.1 +9.6 1 0 1.6\n", skillsReport);
    }

    [Fact]
    public void AnEventsLeaderboardIsExportedAndKeptInTheHistory()
    {
        const string buttons = "ChallengeOptions/_anchors/_commonBtnsState/", players = "ChallengeLeaderboard/_panelEvent/";
        // Types a player's name and starts that player. No email is typed, and the email toggle is
        // left alone.
        string[] Player(string name) => new[] { "type " + players + "_eventPlayerNameInput " + name, "click " + players + "_startNewEventPlayer", "seconds 3" };
        // Ann Lee and then Sam each hit three shots with the first wedge at a ball speed of 120.
        // The leaderboard is exported from the event panel after the last shot.
        string[] closestToPin = new[]
            {
                "game ClosestToPin", "press ChallengeOptions.DoEventGameOptions", "click " + buttons + "_nextBtn",
                "type ChallengeOptions/_anchors/_eventNamePanel/_inputFieldEventName Club Day", "click " + buttons + "_nextBtn", "click " + buttons + "_startGameBtn", "seconds 3"
            }.Concat(Player("Ann Lee")).Concat(Club("_wedgeClubButtons1")).Concat(Shot(150, 3, 120)).Concat(Shot(140, 0, 120)).Concat(Shot(155, 1, 120))
            .Concat(new[] { "seconds 5" }).Concat(Player("Sam")).Concat(Shot(150, 20, 120)).Concat(Shot(157, 0, 120)).Concat(Shot(145, 0, 120))
            .Concat(new[] { "seconds 5", "click " + players + "_exportButton", "seconds 10" }).ToArray();
        HostRun run = Played(closestToPin);

        string output = Play(run, OpenHistory.Concat(new[] { "click " + History + "_challengesToggle", "seconds 2", "click " + History + "_historyItem1/_ctpButton",
            "seconds 1", "show" }).ToArray());

        string report = Exported(run, "Export_EventLeaderboard_*.pdf");
        Assert.Contains("Club Day Closest to the Pin Challenge", report);
        // Sam is the second row of the exported event leaderboard.
        Assert.Contains("\n 2 SAM 15'2\"\n", report);
        Assert.Contains(players + "_eventHeader = Club Day - Closest to the Pin Challenge", LastShow(output));
        Assert.Contains(players + "_eventScrollItemView(Clone)#2/_playerNameTxt = Sam", LastShow(output));
    }

    [Fact]
    public void TheHistoryPagesHoldFiveSessions()
    {
        // Six practice sessions: a shot each, then a new session from the shot history.
        string[] sessions = new[] { "game Practice" }.Concat(Club("_woodClubButtons1")).Concat(Enumerable.Range(1, 6).SelectMany(session => Shot(200 + session, 0)
            .Concat(new[] { "click GameSceneUIController/_hudView/_pauseButton", "click PauseMenu/_historyButton", "seconds 1", "click ShotHistoryView/_newSessionButton", "seconds 2" }))).ToArray();
        // All six sessions come from a single game, with a new session started after each shot.
        HostRun run = Played(sessions);

        // A page holds five sessions. Page 1 of 2 shows five, page 2 shows only the sixth with
        // Next disabled, and Prev returns to page 1.
        string output = Play(run, OpenHistory.Concat(new[] { "show", "click " + History + "_nextPageButton", "show", "click " + History + "_prevPageButton", "show" }).ToArray());
        string[] shows = ("\n" + output).Split("\nscene ");

        Assert.Contains(History + "_historyItem5/_shots = 1", shows[1]);
        Assert.Contains(History + "_pageLabel = Page 1 of 2", shows[1]);
        Assert.Contains(History + "_historyItem1/_shots = 1", shows[2]);
        Assert.DoesNotContain(History + "_historyItem2", shows[2]);
        Assert.Contains(History + "_nextPageButton (disabled)", shows[2]);
        Assert.Contains(History + "_pageLabel = Page 2 of 2", shows[2]);
        Assert.Contains(History + "_historyItem5/_shots = 1", shows[3]);
    }
}

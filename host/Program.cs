// The engine's part, in short: registers the game's three scenes with the root objects that their scripts
// show they hold (a scene file would), loads the splash scene and hands standard input to the player.
using System;
using System.Linq;
using System.Reflection;
using EnginePlayer;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Scenes.Start();
        Player.Until(Scenes.MenuIsUp, 10f);
        Player.Run(Console.In, 0f);
    }
}

public static class Scenes
{
    public static void Register()
    {
        Player.IsScreen = c => c is UIScreen || c is MenuPopupUI || c is UpgradeRequiredWindowUI || c is EvaluationPeriodWindowUI || c is UIStatsManager;
        Player.IsShown = c => c is UIStatsManager ? c.GetComponent<ShowHideAnimationHelper>().IsShowed : !(c is UIScreen screen) || Visible(screen);
        Player.Wired.UnionWith(WiredHandlers);
        Player.Wired.UnionWith(typeof(GraphicPerformanceTestController).GetMethods().Select(m => m.Name)
            .Where(m => m.StartsWith("ShowElements") || m.StartsWith("SetQuality")).Select(m => nameof(GraphicPerformanceTestController) + "." + m));
        Player.RegisterScene(LoadLvls.SplashLevelName, () =>
        {
            Root<SecurityWrapperInitializer>();
            PopupsOf(Root<UIData>());
            Root<AppInitializeManager>();
            Canvas().gameObject.AddComponent<LoadLvls>();
            // The in-game log viewer, kept across scenes as its prefab keeps itself.
            GameObject reporter = Root<Reporter>().gameObject;
            reporter.AddComponent<ReporterGUI>();
            UnityEngine.Object.DontDestroyOnLoad(reporter);
        });
        Player.RegisterScene(LoadLvls.MainMenuLevelName, () =>
        {
            Transform canvas = Canvas();
            ScreensUnder(canvas, MenuActiveScreens);
            // The profile-name step after an e-mail sign-in sits on the canvas, above the login form that closes before it.
            HiddenChild(canvas, nameof(CreateProfileNameView)).AddComponent<CreateProfileNameView>();
            canvas.gameObject.AddComponent<LoadLvls>();
            Root<MainMenuUIController>();
            Root<MainMenuCompositionRoot>();
            Stats(Root<UIStatsManager>());
            // The camera that drag handlers turn pointer positions into world positions with, and the UI camera that screenshots
            // the results for their reports.
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            new GameObject("CameraUI", typeof(Camera), typeof(WidgetScreenshotUGUI)) { tag = "CameraUI" };
        }, () =>
        {
            // The profile panel's bag button tells a logged-out user to log in.
            foreach (PlayerProfileView profile in All<PlayerProfileView>())
                Set(Get<UnityEngine.UI.Button>(profile, "_bagMappingButton").gameObject.AddComponent<LoggedInCheckButton>(), "_clickEvent", new UnityEngine.Events.UnityEvent());
            // The new terms' Next and the new credentials' Submit wait for the agree toggle and valid input.
            foreach (NewPolicyAndPasswordView terms in All<NewPolicyAndPasswordView>())
            {
                Get<UnityEngine.UI.Button>(terms, "_privacyNextButton").interactable = false;
                Get<UnityEngine.UI.Button>(terms, "_submitCredentialsButton").interactable = false;
            }
            // The registration's taken e-mail popup (saved hidden): its text, and one button that empties the e-mail field and
            // closes it. The no-connection screen holds its text and the Cancel button.
            foreach (RegistrationView registration in All<RegistrationView>())
            {
                GameObject popup = registration.EmailIsNotUniquePopup;
                popup.SetActive(false);
                Child(popup.transform, "Message").AddComponent<UnityEngine.UI.Text>().text = "This e-mail address is already in use.";
                Wired(Child(popup.transform, "UseDifferentEmailButton"), registration._regScreen1, nameof(RegistrationScreen1.UseDifferentEmail))
                    .onClick.AddListener(() => popup.SetActive(false));
                Get<UnityEngine.UI.Button>(registration, "_noConnectionScreenCancelButton").transform.SetParent(registration.NoConnectionScreen.transform, false);
                GameObject message = HiddenChild(registration.NoConnectionScreen.transform, "Message");
                message.AddComponent<UnityEngine.UI.Text>();
                Set(message.AddComponent<LocalizedText>(), "_localizationKey", "CreateAccount_NoInternet");
                message.SetActive(true);
            }
        });
        Player.RegisterScene(LoadLvls.GameLevelName, () =>
        {
            Transform screens = ScreensUnder(Canvas(), GameActiveScreens);
            var ui = Root<GameSceneUIController>();
            ClubPanels(screens.GetComponentInChildren<ClubSelectionPanel>(true), screens.GetComponentInChildren<ClubSelectionPopup>(true), ui);
            // The improvement setups: a club choice per club a setup can hold, a swing choice per swing of the wedge matrix.
            Items<ClubSelectionDropdown>(screens.GetComponentInChildren<BagMappingSetupView>(true), "_clubsPopups", 13);
            Items<ClubSelectionDropdown>(screens.GetComponentInChildren<WedgeMatrixSetupView>(true), "_clubsPopups", 4);
            Items<SwingSelectionDropdown>(screens.GetComponentInChildren<WedgeMatrixSetupView>(true), "_swingsPopups", 4);
            Challenges(screens.GetComponentInChildren<ChallengeOptions>(true));
            Root<GameSceneCompositionRoot>();
            // The tee the ball is hit from (where CBallFlightManager tees it) and the UI camera that screenshots the results.
            new GameObject("Tee") { tag = "Tee" }.transform.position = Tee;
            new GameObject("CameraUI", typeof(Camera), typeof(WidgetScreenshotUGUI)) { tag = "CameraUI" };
            // The launch monitor's connection: the device icon, the status line and the connection pill; the developers' graphics
            // performance panel (elements and quality levels switched by its buttons).
            Root<UIConnectionStatusDevice>();
            Root<UIConnectionStatusDot>();
            Root<UIConnectionStatusPill>();
            Root<GraphicPerformanceTestController>();
        }, () =>
        {
            // Distance sliders keep their saved range until their Start sets it again, and their two buttons' triggers:
            // pointer down, then pointer up.
            foreach (DistanceSlider slider in All<DistanceSlider>())
            {
                slider.minValue = 10f;
                slider.maxValue = 300f;
                foreach (string button in new[] { "_decreaseEventTrigger", "_increaseEventTrigger" })
                {
                    var trigger = Get<UnityEngine.EventSystems.EventTrigger>(slider, button);
                    trigger.triggers.Add(new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown });
                    trigger.triggers.Add(new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp });
                }
            }
            // The mini leaderboard: a header row and three rows, each with a name or date column and a score column.
            foreach (MiniScoreBoardManager mini in All<MiniScoreBoardManager>())
                foreach (MiniScoreBoardRow row in Items<MiniScoreBoardRow>(mini, "_rows", 3).Append(Get<MiniScoreBoardRow>(mini, "headerRow")))
                    Items<UnityEngine.UI.Text>(row, "_columns", 2);
            // The game settings' golfer orientation (left or right handed) is a membership feature.
            foreach (GameSettings settings in All<GameSettings>())
                Set(Get<UnityEngine.UI.Toggle>(settings, "_leftyToggle").gameObject.AddComponent<PracticeMembershipCheckButton>(), "_feature",
                    MelriTix.STSWMMSFeatureFlagType.Settings_GolferOrientation);
            // The exit panel's three button texts share one font size; the status line's spinner stands left of the longer
            // German text.
            foreach (GameExitPanelView exit in All<GameExitPanelView>())
                Set(exit.gameObject.AddComponent<LocalizationGroup>(), "_groupItems", new[] { "_newGameButton", "_repeatGameButton", "_exitButton" }
                    .Select(button => Get<ButtonWithLocalizedText>(exit, button).GetLocalizedText).ToList());
            foreach (UIConnectionStatusDot dot in All<UIConnectionStatusDot>())
                Set(dot.spinSprite.AddComponent<LocalizedRectTansformPosition>(), "_languageSettings", new System.Collections.Generic.List<LocalizetRectTransformSettings>
                {
                    new LocalizetRectTransformSettings { IsCorrect = true, AnchorMin = new Vector2(0f, 0.5f), AnchorMax = new Vector2(0f, 0.5f), Localization = LocalizationManager.Localization.German }
                });
            // The connection's fill animations: from empty to full in half a second.
            foreach (UIConnectionStatusBase status in All<UIConnectionStatusBase>().Where(status => !(status is UIConnectionStatusDot)))
                Set(status, "_fillCurve", AnimationCurve.Linear(0f, 0f, 0.5f, 1f));
            // The pin stands down the range from the tee, 150 yards out; its target rings are a mesh (whose material glows
            // where a target practice shot lands).
            foreach (PinView pin in All<PinView>())
            {
                pin.transform.position = Tee + new Vector3(0f, 0f, 150f * 0.9144f);
                pin.targetRings.AddComponent<MeshRenderer>();
            }
            // The greens' hit check looks down on them from a metre up (they lie just above the ground); they stand down the
            // range from the driving pin, which stands on the ball's line at the tee.
            foreach (GreensDetectService detect in All<GreensDetectService>())
                Set(detect, "_detectHeight", 1f);
            foreach (GreenTargetView greens in All<GreenTargetView>())
                Get<GameObject>(greens, "_drivingPin").transform.position = Tee;
            // The greens' and fairways' settings: the difficulty tabs in one toggle group, each difficulty's 1, 2 and 3 in one of
            // their own (on the difficulty's toggles group); the fairways' distance slider in a content object of its own.
            foreach (MonoBehaviour view in All<PracticeGreensSettingsView>().Concat<MonoBehaviour>(All<FairwaysSettingsView>()))
            {
                string tab = view is FairwaysSettingsView ? "TabToggle" : "TargetSizeToggle";
                Group(view.gameObject, new[] { "_easy", "_medium", "_hard" }.Select(tier => Get<UnityEngine.UI.Toggle>(view, tier + tab)));
                foreach (var (tier, item) in new[] { ("_easy", "_easy"), ("_medium", "_med"), ("_hard", "_hard") })
                    Group(Get<GameObject>(view, tier + "TogglesGroup"), Enumerable.Range(1, 3).Select(i => Get<UnityEngine.UI.Toggle>(view, item + i + "Toggle")));
            }
            foreach (FairwaysSettingsView fairways in All<FairwaysSettingsView>())
                Get<DistanceSlider>(fairways, "distanceSlider").transform.SetParent(Child(fairways.transform, "_distanceSliderContent").transform, false);
            // The fairway's dog-leg target is one object: the one the field view shapes is the one the hit check reads.
            foreach (GolfFieldFairwaysView field in All<GolfFieldFairwaysView>())
            {
                var dogTarget = Get<GameObject>(field, "_dogTarget");
                DogTargetHelper helper = dogTarget.GetComponent<DogTargetHelper>() ?? dogTarget.AddComponent<DogTargetHelper>();
                foreach (GreensDetectService detect in All<GreensDetectService>())
                    Set(detect, "_dogTargetHelper", helper);
            }
            // The practice area's performance rows: one for a fixed distance, one for a random range.
            // Each row has an icon per green and per fairway.
            void Icons(Component row, string field) => Set(row, field,
                Enum.GetValues(typeof(PracticeAreaFieldType)).Cast<object>().Select(target => Child(row.transform, field + target)).ToArray());
            foreach (PerformanceView performance in All<PerformanceView>())
            {
                var row = Get<GameObject>(performance, "_itemViewPrefab").AddComponent<PracticeAreaPerformanceItemView>();
                Icons(row, "PGTargetIcons");
                Icons(row, "FairwaysTargetIcons");
                Icons(Get<GameObject>(performance, "_itemViewRandomPrefab").AddComponent<PracticeGreensPerformanceItemRandom>(), "PGTargetIcons");
            }
            // The practice area's offline panel: a target picture per green.
            foreach (OfflinePanelTargetView panel in All<OfflinePanelTargetView>())
                Set(panel, "_targetSprites",
                    Enum.GetValues(typeof(PracticeAreaFieldType)).Cast<object>().Select(green => (RectTransform)Child(panel.transform, green.ToString()).transform).ToArray());
        });
    }

    // Where the game scene's tee stands.
    private static readonly Vector3 Tee = new Vector3(118.5399f, 0f, 0f);

    // The root objects placed for the scenes; those of the scenes unloaded since are gone.
    private static readonly System.Collections.Generic.List<GameObject> Roots = new System.Collections.Generic.List<GameObject>();

    // Every component of the class in the loaded scene, switched on or off.
    private static T[] All<T>() where T : Component => Roots.Where(root => root).SelectMany(root => root.GetComponentsInChildren<T>(true)).ToArray();

    // The start ends when the menu scene has replaced the splash and its loading view.
    public static bool MenuIsUp() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == LoadLvls.MainMenuLevelName;

    // The splash scene's end hands on to the menu through the loading view, as a button or animation event wired to LoadLvls.Load would.
    public static void Start()
    {
        // The Windows programs the game starts (explorer.exe) are stand-ins beside the program.
        Environment.SetEnvironmentVariable("PATH", AppContext.BaseDirectory + System.IO.Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        Player.LoadScene(LoadLvls.SplashLevelName);
        UnityEngine.Object.FindObjectOfType<LoadLvls>().Load(LoadLvls.MainMenuLevelName);
    }

    // The public handlers that the scenes' buttons (and dropdowns) are wired to and no code subscribes: what `press` reaches.
    private static readonly string[] WiredHandlers =
    {
        "LoadLvls.LoadPracticeLevel", "LoadLvls.LoadLongDrivChallenge", "LoadLvls.LoadTargetPracticeChallenge", "LoadLvls.LoadClosestToPinChallenge",
        "LoadLvls.LoadSkillsAssessment", "LoadLvls.LoadBagMapping", "LoadLvls.LoadWedgeMatrix",
        "LoginScreenView.Submit", "LoginScreenView.CreateAccount", "LoginScreenView.ForgotPassword", "OnRegestrationReadLicense.OpenTerms",
        "RegistrationView.Registration1_Check", "RegistrationView.Registration2_Check", "RegistrationView.CreateAccount",
        "RegistrationView.UICALL_ReturnToRegistration1", "RegistrationScreen1.UseDifferentEmail",
        "RegistrationScreen2.CountryValueChange", "RegistrationScreen2.StateValueChange",
        "SendLogsPopupView.Show", "UIStatsManager.ShowWindow", "DirectModeScreenHelpTip.ShowTip", "ButtonSetColorOnClick.SetColor1", "ButtonSetColorOnClick.SetColor2",
        "ChallengeOptions.DoSPGameOptions", "ChallengeOptions.DoMPGameOptions", "ChallengeOptions.DoEventGameOptions", "ChallengeOptions.SettingsToToggles"
    };

    // The screens each scene saves active: those that show themselves by sliding or expanding (the menu's account screens
    // are not in the game scene).
    private static readonly string[] GameActiveScreens = { "ClubDataView", "PauseMenu", "ShotHistoryView" };

    private static readonly string[] MenuActiveScreens =
    {
        "ClubManagementView", "DeleteUserView", "EnterPasswordView", "LoginScreenView", "NewPolicyAndPasswordView", "PauseMenu",
        "ProfileSelectionView", "RegistrationView", "SessionHistoryView", "ShotHistoryView", "UserListView"
    };

    // What is drawn: a screen (switched on) whose sliding or expanding panels are shown and whose background panel is on.
    private static bool Visible(UIScreen screen)
    {
        foreach (var field in screen.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            object value = field.GetValue(screen);
            if (value is ShowHideSlideAnimationController slide && slide && !slide.IsShown
                || value is ShowHideExpandAnimationController expand && expand && !expand.IsShown
                || value is GameObject background && IsPanel(field) && background && !background.activeSelf)
                return false;
        }
        return true;
    }

    // The menu popup, saved hidden, with the button that it copies for each answer (a Button with a child named "Text").
    private static void PopupsOf(UIData uiData)
    {
        var popup = new GameObject(nameof(MenuPopupUI));
        popup.transform.SetParent(uiData.transform, false);
        popup.SetActive(false);
        uiData.MenuPopupData.Ui = popup.AddComponent<MenuPopupUI>();
        GameObject button = HiddenChild(uiData.transform, "PopupButton");
        button.AddComponent<UnityEngine.UI.Image>();
        button.AddComponent<UnityEngine.UI.Button>();
        var label = new GameObject("Text", typeof(UnityEngine.UI.Text));
        label.transform.SetParent(button.transform, false);
        Set(uiData.MenuPopupData.Ui, "_buttonPrefab", button);
    }

    // The background or holder panel that a screen switches on to show itself (saved off).
    private static bool IsPanel(FieldInfo field) => field.FieldType == typeof(GameObject) && (field.Name.Contains("BG") || field.Name.Contains("Holder"));

    private static GameObject HiddenChild(Transform parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent, false);
        child.SetActive(false);
        return child;
    }

    private static T Root<T>() where T : Component
    {
        var root = new GameObject(typeof(T).Name);
        Roots.Add(root);
        return root.AddComponent<T>();
    }

    private static Transform Canvas()
    {
        var canvas = new GameObject("Canvas", typeof(Canvas)) { tag = "MainCanvas" };
        Roots.Add(canvas);
        return canvas.transform;
    }

    // The screen stack: one hidden child per concrete screen class of the game.
    private static Transform ScreensUnder(Transform canvas, string[] activeScreens)
    {
        var controller = new GameObject(nameof(ScreenController));
        controller.transform.SetParent(canvas, false);
        foreach (Type type in typeof(UIScreen).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(UIScreen).IsAssignableFrom(t)).OrderBy(t => t.Name))
        {
            var screen = new GameObject(type.Name);
            screen.transform.SetParent(controller.transform, false);
            // Screens that show themselves by sliding, expanding or switching on a panel are saved active; the others start hidden.
            screen.SetActive(activeScreens.Contains(type.Name));
            Component component = screen.AddComponent(type);
            // The profile panel blurs the menu behind it; the menu waits for that blur to end when the panel closes (log in, log out).
            if (type == typeof(PlayerProfileView))
                new GameObject("BlurredBackground", typeof(BlurredBackground)).transform.SetParent(screen.transform, false);
            // The pause menu's slide switches its blur on and, once slid out, off; leaving waits for that.
            if (type == typeof(PauseMenu))
            {
                GameObject blur = HiddenChild(screen.transform, "BlurredBackground");
                blur.AddComponent<BlurredBackground>();
                Set(screen.GetComponent<ShowHideSlideAnimationController>(), "_objectsToActivate", new System.Collections.Generic.List<GameObject> { blur });
            }
            foreach (FieldInfo background in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(IsPanel))
                background.SetValue(component, HiddenChild(screen.transform, background.Name));
        }
        controller.AddComponent<ScreenController>();
        Tabs(controller.GetComponentInChildren<ClubManagementView>(true), ("_bagStatsTabToggle", nameof(ClubManagementView.OnBagStatsTabToggle)), ("_manageBagToggle", null));
        BagOf(controller.GetComponentInChildren<ClubManagementView>(true));
        var history = controller.GetComponentInChildren<SessionHistoryView>(true);
        Tabs(history, ("_practiceToggle", nameof(SessionHistoryView.OnPracticeTabToggle)),
            ("_challengesToggle", nameof(SessionHistoryView.OnChallengesTabToggle)), ("_gameImprovementToggle", nameof(SessionHistoryView.OnGameImprovementsTabToggle)));
        // A page of the session history holds five rows; its page buttons are wired to their handlers.
        Set(history, "_historyItems", Enumerable.Range(1, 5).Select(row => HistoryRow(history.transform, row)).ToArray());
        Set(history, "_prevPageButton", Wired(Child(history.transform, "_prevPageButton"), history, nameof(SessionHistoryView.OnPrevPageButtonClick)));
        Set(history, "_nextPageButton", Wired(Child(history.transform, "_nextPageButton"), history, nameof(SessionHistoryView.OnNextPageButtonClick)));
        var shotHistory = controller.GetComponentInChildren<ShotHistoryView>(true);
        Tabs(shotHistory, ("_tableTabToggle", null), ("_graphTabToggle", null));
        SelectedShots(shotHistory);
        Leaderboard(controller.GetComponentInChildren<ChallengeLeaderboard>(true));
        Switch(controller.GetComponentInChildren<ShotsHistoryExportView>(true), "_exportTypeToggle");
        Switch(controller.GetComponentInChildren<SkyProInstructionsView>(true), "_skyProSlider");
        // The improvement modes' results (in the game, and in the menu's history): the bag mapping's table of one club, a row
        // per shot the setup allows (ten); the wedge matrix's rows; the skills assessment's final overview, a table row per
        // target, and its table of one target, a row per shot (three).
        var bagMapping = controller.GetComponentInChildren<BagMappingResultsView>(true);
        var club = Child(bagMapping.transform, "_individualView").AddComponent<BagMappingIndividualResultsView>();
        Set(bagMapping, "_individualView", club);
        Items<BagMappingResultsShotView>(club, "_shotInfos", 10);
        WedgeMatrix(controller.GetComponentInChildren<WedgeMatrixResultsView>(true));
        var performance = controller.GetComponentInChildren<SkillAssessmentPerformanceView>(true);
        var overview = Child(performance.transform, "_finalOverview").AddComponent<SAPerformanceOverview>();
        Set(performance, "_finalOverview", overview);
        Items<SAFinalScreenTargetTableRow>(overview, "_shotInfos", 5);
        var target = Child(performance.transform, "_targetPerformanceView").AddComponent<SAPerformanceIndividualView>();
        Set(performance, "_targetPerformanceView", target);
        Items<SAPerformanceShotView>(target, "_shotInfos", 3);
        return controller.transform;
    }

    // A button that the scene file wired to a handler of a script.
    private static UnityEngine.UI.Button Wired(GameObject button, Component script, string handler)
    {
        button.AddComponent<UnityEngine.UI.Image>();
        var pressed = button.AddComponent<UnityEngine.UI.Button>();
        pressed.onClick.AddListener((UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), script, handler));
        return pressed;
    }

    // A session history row, a button (its shots) with a button per game icon (its performance, leaderboard or results); the
    // practice area's icons share one button, beside the mark of a practice without them.
    private static SessionHistoryItem HistoryRow(Transform history, int row)
    {
        var item = Child(history, "_historyItem" + row).AddComponent<SessionHistoryItem>();
        GameObject Button(GameObject button, string handler) => Wired(button, item, handler).gameObject;
        Button(item.gameObject, nameof(SessionHistoryItem.OnActivityButtonClick));
        GameObject practice = Button(Child(item.transform, "_pgButton"), nameof(SessionHistoryItem.OnPGButtonClicked));
        foreach (string icon in new[] { "_pgIcon", "_fairwayIcon", "_paHybridIcon" })
            Set(item, icon, Child(practice.transform, icon));
        foreach (var (icon, handler) in new[] { ("_ctpIcon", nameof(SessionHistoryItem.OnCTPButtonClicked)), ("_ldIcon", nameof(SessionHistoryItem.OnLDButtonClicked)),
            ("_tpIcon", nameof(SessionHistoryItem.OnTPButtonClicked)), ("_saIcon", nameof(SessionHistoryItem.OnSAButtonClicked)),
            ("_bmIcon", nameof(SessionHistoryItem.OnBMButtonClicked)), ("_wmIcon", nameof(SessionHistoryItem.OnWMButtonClicked)) })
            Set(item, icon, Child(Button(Child(item.transform, icon.Replace("Icon", "Button")), handler).transform, icon).AddComponent<UnityEngine.UI.Image>());
        return item;
    }

    // The bag's stats, a row per club; the bag editor: fourteen bag cells (each a drop target that can be dragged from), and the scroll view of the
    // user's other clubs, whose items (copies of a hidden template) are dragged by the scroll view's drag handler.
    private static void BagOf(ClubManagementView clubs)
    {
        var stats = Child(clubs.transform, "_statsView").AddComponent<Origin.BagStatsView>();
        Set(clubs, "_statsView", stats);
        GameObject statsContent = Child(stats.transform, "_clubsContent");
        Set(stats, "_clubsContent", statsContent);
        Set(stats, "_clubStatItems",
            Enumerable.Range(1, UserBag.MaxClubs).Select(row => Child(statsContent.transform, "_clubStatItem" + row).AddComponent<ClubStatItemView>()).ToArray());
        var bag = Child(clubs.transform, "_manageBagView").AddComponent<ManageBagView>();
        bag.gameObject.SetActive(false);
        Set(clubs, "_manageBagView", bag);
        var cells = Enumerable.Range(1, UserBag.MaxClubs).Select(cell =>
        {
            var handler = Child(bag.transform, "_clubBagItem" + cell).AddComponent<Origin.ClubItemDragHandler>();
            Set(handler.GetComponent<Origin.ClubBagItemView>(), "cellNumber", cell);
            return handler;
        }).ToArray();
        Set(bag, "_clubBagItems", cells.Select(c => c.GetComponent<Origin.ClubBagItemView>()).ToArray());
        Set(bag, "_clubItemHandlers", cells);
        GameObject scroll = Child(bag.transform, "_scrollItemsContainer");
        var scrollRect = scroll.AddComponent<UnityEngine.UI.ScrollRect>();
        scroll.AddComponent<UnityEngine.UI.HorizontalLayoutGroup>();
        scrollRect.content = (RectTransform)scroll.transform;
        var container = scroll.AddComponent<ClubItemsContainer>();
        GameObject template = Child(scroll.transform, "_clubScrollItemPrefab");
        template.SetActive(false);
        Set(container, "_scroll", scrollRect);
        Set(container, "_clubScrollItemPrefab", template.AddComponent<ClubScrollItemView>());
        Set(bag, "_scrollItemsContainer", container);
        Set(bag, "_scrollViewHandler", scroll.AddComponent<ScrollViewClubDragHandler>());
    }

    // Two club panels, each a button per club of the catalogue and one per cell of the user's bag: the one the setups'
    // club choices show on its own, and the one inside the club selection popup of the HUD's club button.
    private static void ClubPanels(ClubSelectionPanel panel, ClubSelectionPopup popup, GameSceneUIController ui)
    {
        ClubButtons(panel);
        var inPopup = Child(popup.transform, nameof(ClubSelectionPanel)).AddComponent<ClubSelectionPanel>();
        ClubButtons(inPopup);
        var manager = Child(ui.transform, "_clubPopUpManager").AddComponent<ClubPopUpManager>();
        Set(manager, "_clubSelectionPanel", inPopup);
        Set(ui, "_clubPopUpManager", manager);
    }

    private static void ClubButtons(ClubSelectionPanel panel)
    {
        Items<ClubButton>(panel, "_woodClubButtons", Club.WoodInfos.Count);
        Items<ClubButton>(panel, "_hybridClubButtons", Club.HybridInfos.Count);
        Items<ClubButton>(panel, "_ironClubButtons", Club.IronInfos.Count);
        Items<ClubButton>(panel, "_wedgeClubButtons", Club.WedgeInfos.Count);
        Items<ClubButton>(panel, "_userClubButtons", UserBag.MaxClubs);
    }

    // The wedge matrix's overall results: a row per club (its name, a value and a bar per swing) and the distance axis.
    private static void WedgeMatrix(WedgeMatrixResultsView results)
    {
        var overall = Child(results.transform, "_overallResults").AddComponent<WedgeMatrixOverallResultsView>();
        Set(results, "_overallResults", overall);
        SwingTypes[] swings = { SwingTypes.OneQuarter, SwingTypes.Half, SwingTypes.ThreeQuarters, SwingTypes.Full };
        var clubs = new System.Collections.Generic.List<UnityEngine.UI.Text>();
        var rows = new System.Collections.Generic.List<WMClubSwingData>();
        var graphs = new System.Collections.Generic.List<WMClubGraph>();
        for (int club = 1; club <= 4; club++)
        {
            Transform row = Child(overall.transform, "_club" + club).transform;
            clubs.Add(row.gameObject.AddComponent<UnityEngine.UI.Text>());
            rows.Add(new WMClubSwingData
            {
                Swings = swings.Select(swing => new WMSwingData { Type = swing, Value = Child(Child(row, swing.ToString()).transform, "Value").AddComponent<UnityEngine.UI.Text>() }).ToList()
            });
            Transform graph = Child(overall.transform, "_clubGraph" + club).transform;
            UnityEngine.UI.Slider Bar(string name) => Child(graph, name).AddComponent<UnityEngine.UI.Slider>();
            graphs.Add(new WMClubGraph
            {
                OneQuarterSwingSlider = Bar("OneQuarter"), HalfSwingSlider = Bar("Half"), ThreeQuartersSwingSlider = Bar("ThreeQuarters"),
                FullSwingSlider = Bar("Full"), ClubName = Child(graph, "ClubName").AddComponent<UnityEngine.UI.Text>()
            });
        }
        Set(overall, "_clubs", clubs);
        Set(overall, "_clubSwings", rows);
        Set(overall, "_clubGraphs", graphs);
        Items<UnityEngine.UI.Text>(overall, "_axises", 5);
    }

    // The challenge options' pages under their anchors (with the page buttons): the player type page on, the others and the six settings panels (single player and
    // multiplayer of each challenge) saved off; the players' dropdowns on the player count page and a name and a switch
    // per player on the handedness page; three difficulty toggles in one group on each settings panel.
    private static void Challenges(ChallengeOptions options)
    {
        GameObject anchors = Child(options.transform, "_anchors");
        Set(options, "_anchors", anchors);
        var buttons = Child(anchors.transform, "_commonBtnsState").AddComponent<CommonChallengeButtonsState>();
        Set(options, "_commonBtnsState", buttons);
        Transform Page(string field)
        {
            GameObject page = HiddenChild(anchors.transform, field);
            Set(options, field, page);
            return page.transform;
        }
        foreach (string field in new[] { "_playerSelectPanel", "_closestToPinHeader", "_longDriveHeader", "_targetPracticeHeader" })
            Set(options, field, Child(anchors.transform, field));
        Transform players = Page("_numPlayersPanel"), hands = Page("_handnessPanel"), eventName = Page("_eventNamePanel");
        Set(options, "_inputFieldEventName", Child(eventName, "_inputFieldEventName").AddComponent<UnityEngine.UI.InputField>());
        Set(options, "_toggleEventEmail", Child(eventName, "_toggleEventEmail").AddComponent<UnityEngine.UI.Toggle>());
        var selection = Child(players, "_playerSelection").AddComponent<ChallengePlayersSelectionView>();
        Set(options, "_playerSelection", selection);
        Set(selection, "_buttonsState", buttons);
        foreach (var dropdown in Items<UnityEngine.UI.Modified.ModifiedDropdown>(selection, "_playerDropdowns", 6))
            dropdown.gameObject.AddComponent<CanvasGroup>();
        var rows = Enumerable.Range(1, 6).Select(i => Child(hands, "_player" + i).transform).ToArray();
        Set(options, "_handednessPlayerNames", rows.Select(row => Child(row, "_name").AddComponent<UnityEngine.UI.Text>()).ToArray());
        Set(options, "_customHandednessSwitches", rows.Select(row => Child(row, "_handedness").AddComponent<CustomSwitch>()).ToArray());
        foreach (string field in new[] { "_closestToPinSetting", "_longDriveSettings", "_targetPracticeSettings", "_closestToPinSettingMulti", "_longDriveSettingsMulti", "_targetPracticeSettingsMulti" })
        {
            var settings = HiddenChild(anchors.transform, field).AddComponent<ChallengeSettingsContainer>();
            Set(options, field, settings);
            Group(settings.gameObject, Items<CustomDifficultyToggle>(settings, "_difficultyTogglesArray", 3));
        }
    }

    // The stats panel: a graph line, a date panel per week or month (the first in the scene, the others copies of it), the
    // sessions and hours of practice, of the other games and of both, and the graph's axis labels.
    private static void Stats(UIStatsManager stats)
    {
        stats.graph = Child(stats.transform, "graph").AddComponent<StatsGraph>();
        stats.graph.gameObject.AddComponent<LineRenderer>();
        stats.spawnParent = Child(stats.transform, "spawnParent").transform;
        stats.DateInfoPanels.Add(Child(stats.spawnParent, "DateInfoPanel"));
        Child(stats.DateInfoPanels[0].transform, "Date").AddComponent<UnityEngine.UI.Text>();
        stats.practiceLabel = Items<UnityEngine.UI.Text>(stats, nameof(stats.practiceLabel), 2);
        stats.challengeLabels = Items<UnityEngine.UI.Text>(stats, nameof(stats.challengeLabels), 2);
        stats.overallLabels = Items<UnityEngine.UI.Text>(stats, nameof(stats.overallLabels), 2);
        stats.YAxisLabels = Items<UnityEngine.UI.Text>(stats, nameof(stats.YAxisLabels), 6);
    }

    // The shot history graph's list of the selected shots, laid out in a column: per club a copy of a hidden group (a club
    // header, then a copy of a hidden shot button per selected shot).
    private static void SelectedShots(ShotHistoryView shotHistory)
    {
        var graph = Child(shotHistory.transform, "_graphView").AddComponent<ShotHistoryGraphView>();
        Set(shotHistory, "_graphView", graph);
        var selected = Child(graph.transform, "_selectedShotsView").AddComponent<SelectedShotsGraphView>();
        selected.gameObject.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
        Set(graph, "_selectedShotsView", selected);
        var group = HiddenChild(selected.transform, "_selectedShotsView").AddComponent<SelectedShotsView>();
        Set(selected, "_selectedShotsView", group.gameObject);
        Set(group, "_clubView", Child(group.transform, "_clubView").AddComponent<ShotHistoryClubGraphView>());
        GameObject shot = HiddenChild(group.transform, "_shotViewPrefab");
        shot.AddComponent<UnityEngine.UI.Toggle>();
        shot.AddComponent<ShotHistoryShotGraphButton>();
        Set(group, "_shotViewPrefab", shot);
    }

    // A slider that a press flips (its trigger's one entry): the shot history export's PDF or CSV switch, the club sensor's on
    // and off.
    private static void Switch(Component owner, string field)
    {
        GameObject choice = Child(owner.transform, field);
        Set(owner, field, choice.AddComponent<UnityEngine.UI.Slider>());
        choice.AddComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(
            new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerClick });
    }

    // The challenge leaderboard's panels: single player (the shots), multiplayer (the winner), the event's players.
    private static void Leaderboard(ChallengeLeaderboard board)
    {
        Place(board, "_panelSP", "_mainHeaderSPTxt", "_shotItemMaster");
        Place(board, "_panelMP", "_winnerPlayerTxt");
        Place(board, "_recordsPanel", "_rankItemMaster");
        Place(board, "_panelEvent", "_eventHeader", "_eventCountPlayersText", "_eventPlayerNameInput", "_eventPlayerEmailInput", "_eventPlayerHandness",
            "_startNewEventPlayer", "_eventScrollItemView", "_blockingPanel", "_emailError", "_eventDistanceHeaderText", "_exportButton");
        Get<GameObject>(board, "_emailError").SetActive(false);
    }

    // Parts of the owner that the scene file placed in one of its panels, each made there with its field's component; a
    // template that the owner copies beside itself (ITEM master or view) is saved off.
    private static void Place(Component owner, string panel, params string[] fields)
    {
        GameObject under = Child(owner.transform, panel);
        Set(owner, panel, FieldOf(owner, panel).FieldType == typeof(GameObject) ? under : under.transform);
        foreach (string field in fields)
        {
            Type type = FieldOf(owner, field).FieldType;
            GameObject part = field.Contains("Master") || field.Contains("ItemView") ? HiddenChild(under.transform, field) : Child(under.transform, field);
            Set(owner, field, type == typeof(GameObject) ? part : type == typeof(RectTransform) ? part.transform : part.AddComponent(type));
        }
    }

    // A serialized field of a scene object, as the scene file holds it (fields of the object's class or its bases).
    private static void Set(object target, string field, object value) => FieldOf(target, field).SetValue(target, value);

    private static T Get<T>(object target, string field) => (T)FieldOf(target, field).GetValue(target);

    private static FieldInfo FieldOf(object target, string field)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo found = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (found != null)
                return found;
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    // COUNT children of the owner, each with a T, in the owner's array field.
    private static T[] Items<T>(Component owner, string field, int count) where T : Component
    {
        T[] items = Enumerable.Range(1, count).Select(i => Child(owner.transform, field + i).AddComponent<T>()).ToArray();
        Set(owner, field, items);
        return items;
    }

    private static GameObject Child(Transform parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }

    // The toggles in one toggle group on the owner.
    private static void Group(GameObject owner, System.Collections.Generic.IEnumerable<UnityEngine.UI.Toggle> toggles)
    {
        var group = owner.AddComponent<UnityEngine.UI.ToggleGroup>();
        foreach (var toggle in toggles)
            toggle.group = group;
    }

    // A screen's tab toggles: one toggle group (the first tab on), each toggle wired to the screen's handler for it.
    private static void Tabs(Component screen, params (string toggle, string handler)[] tabs)
    {
        var group = screen.gameObject.AddComponent<UnityEngine.UI.ToggleGroup>();
        foreach (var (field, handler) in tabs)
        {
            var toggle = new GameObject(field, typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Toggle)).GetComponent<UnityEngine.UI.Toggle>();
            toggle.transform.SetParent(screen.transform, false);
            toggle.isOn = field == tabs[0].toggle;
            toggle.group = group;
            if (handler != null)
                toggle.onValueChanged.AddListener((UnityEngine.Events.UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<bool>), screen, handler));
            Set(screen, field, toggle);
        }
    }
}

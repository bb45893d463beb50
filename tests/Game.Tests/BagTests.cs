using System.Linq;
using Xunit;

/// <summary>
/// Clubs and the bag on the running menu (add, edit, drag into, within and out of the bag), what is kept after a
/// restart, the equipment sync through the server stand-in, and the bag's clubs in the game scene.
/// </summary>
[Collection("Player")]
public class BagTests : OnlineTests
{
    private const string Password = "Secret123!";
    private const string Add = "AddClubPopupView/";
    private const string Edit = "EditClubPopupView/";
    private const string Bag = "ClubManagementView/_manageBagView/";
    private const string Scroll = Bag + "_scrollItemsContainer/";
    private static readonly string[] OpenBag =
        { "click MainMenuUIController/_profileButton", "click PlayerProfileView/_bagMappingButton", "click ClubManagementView/_manageBagToggle" };

    private static string LastShow(string output) => output.Split("\nscene ").Last();

    private static string[] AddClub(string name, string brand, string model) =>
        new[] { "click " + Bag + "_showAddClubPopupButton", "pick " + Add + "_clubNameDropdown " + name, "pick " + Add + "_clubBrandDropdown " + brand,
            "type " + Add + "_clubModelInput " + model, "click " + Add + "_addClubButton", "key Escape" };

    // Signs up a user whose bag holds the Ping driver in cell 3 and whose other club, a Callaway 7 iron, is out of the bag;
    // closing the bag screen (back from the edit popup, then from the bag) saves it and starts the equipment sync.
    private HostRun UserWithABag(out string shown)
    {
        HostRun run = Online();
        run.Run(AccountTests.RegistrationLines("amy", Password));
        shown = run.Run(OpenBag.Concat(AddClub("Driver", "Ping", "G430")).Concat(new[]
        {
            "click " + Bag + "_showAddClubPopupButton", "pick " + Add + "_clubNameDropdown 7i", "pick " + Add + "_clubBrandDropdown Titleist", "show",
            "type " + Add + "_clubModelInput T200", "click " + Add + "_addClubButton", "key Escape",
            "click " + Scroll + "_clubScrollItemPrefab(Clone)#2/_clubItemButton", "pick " + Edit + "_clubBrandDropdown Callaway",
            "type " + Edit + "_clubModelInput Apex", "click " + Edit + "_saveEditsButton",
            "drag " + Scroll + "_clubScrollItemPrefab(Clone) " + Bag + "_clubBagItem1", "drag " + Scroll + "_clubScrollItemPrefab(Clone) " + Bag + "_clubBagItem2",
            "drag " + Bag + "_clubBagItem1 " + Bag + "_clubBagItem3", "drag " + Bag + "_clubBagItem2 " + Bag + "_scrollItemsContainer", "show", "key Escape", "key Escape", "seconds 2"
        }).ToArray());
        return run;
    }

    [Fact]
    public void ClubsAddedEditedAndDraggedAreKeptInTheirCellsAfterARestart()
    {
        HostRun run = UserWithABag(out string shown);
        string restarted = run.Run(OpenBag.Concat(new[] { "show" }).ToArray());

        Assert.Contains(Add + "_addClubButton (disabled)", ("\n" + shown).Split("\nscene ")[1]);
        foreach (string bag in new[] { LastShow(shown), LastShow(restarted) })
        {
            Assert.Contains(Bag + "_clubBagItem3/_headerView/_clubModel = G430", bag);
            Assert.DoesNotContain(Bag + "_clubBagItem1/", bag);
            Assert.Contains(Scroll + "_clubScrollItemPrefab(Clone)/_clubBrand = Callaway", bag);
            Assert.Contains(Scroll + "_clubScrollItemPrefab(Clone)/_clubModel = Apex", bag);
        }
        Assert.Contains("{\\\"cellNum\\\":3,\\\"ClubId\\\":1}", (string)run.Query("select clubsJson from UserBag"));
    }

    [Fact]
    public void TheBagGoesToTheServerAndTheSameUserGetsItBackOnAnotherDevice()
    {
        HostRun run = UserWithABag(out _);
        // A third club, then two more saves: each club keeps its own server id and one copy.
        string[] save = new[] { "key Escape", "key Escape", "seconds 2" };
        run.Run(OpenBag.Concat(AddClub("5H", "Ping", "G425")).Concat(save).Concat(OpenBag).Concat(save).Concat(OpenBag).Concat(save).ToArray());

        // The bag is fetched while the sign-in finishes; the bag screen is opened once it is in.
        string other = Online().Run(AccountTests.SignIn("amy", Password).Concat(new[] { "seconds 2" }).Concat(OpenBag).Concat(new[] { "show" }).ToArray());

        Assert.Equal(3L, run.Query("select count(distinct serverId) from UserClub where serverId > 0"));
        Assert.Equal(3L, run.Query("select count(*) from UserClub"));
        Assert.Contains(Bag + "_clubBagItem3/_headerView/_clubModel = G430", LastShow(other));
        Assert.Contains(Scroll + "_clubScrollItemPrefab(Clone)/_clubModel = Apex", LastShow(other));
        Assert.Contains(Scroll + "_clubScrollItemPrefab(Clone)#2/_clubModel = G425", LastShow(other));
        Assert.DoesNotContain(Scroll + "_clubScrollItemPrefab(Clone)#3", LastShow(other));
    }

    [Fact]
    public void TheGameOffersTheBagsClubsAndAShotIsStoredWithTheChosenOneAndCountsInItsStats()
    {
        HostRun run = UserWithABag(out _);

        string game = Online(run).Run("show");
        run.Program = "GameRunner.dll";
        game = run.Run("game Practice", "click GameSceneUIController/_clubPopUpManager/_clubButton", "show", "click ClubSelectionPanel/_userClubButtons1",
            "shot ballSpeed=150 launchAngle=12 carry=240 height=32", "seconds 12", "show");
        run.Program = "Host.dll";
        string stats = run.Run("click MainMenuUIController/_profileButton", "click PlayerProfileView/_bagMappingButton", "show");

        Assert.Contains("ClubSelectionPanel/_userClubButtons1/_clubBrandModelLabel = PING G430", game);
        Assert.Contains("ClubSelectionPanel/_userClubButtons2 (disabled)", game);
        Assert.Contains("_clubPopUpManager/_clubName = Driver", LastShow(game));
        Assert.Contains("_clubStatItem1/_clubModel = Ping G430", LastShow(stats));
        Assert.Contains("_clubStatItem1/_carry = 240 yds", LastShow(stats));
    }
}

/// <summary>
/// Named bounds inside ClubNamesOrder, so they compare directly with ClubInfo.ClubOrder. The wedge
/// matrix accepts a user's club from GapClub to FiftyNineClub in that order: GW, SW, LW and the
/// 50° to 58° wedges.
/// </summary>
public static class ClubOrder
{
    public const ClubNamesOrder GapClub = ClubNamesOrder.GW;
    public const ClubNamesOrder FiftyNineClub = ClubNamesOrder.W58;
}

/*
 * Holds one reading from each of two club-data sources together.
 */
using Assets.Scripts;
using devicemanager;

public class ClubDatas
{
    public SkyProClubData SkyproClubData;

    public smartsg.PredsgResult IgorsClubData;
}

/// <summary>
/// Holds the selected game rules type globally, starting as None.
/// </summary>
public static class CGameSelectManager
{
    static CGameSelectManager()
    {
        GameSelected = GameTypeModel.GAME_RULES_TYPE.None;
    }
    
    public static GameTypeModel.GAME_RULES_TYPE GameSelected { get; set; }
}

/// <summary>
/// Chooses a club colour index and a club index according to the current game type. Bag mapping and
/// wedge matrix both return the improvement model's current point, skills assessment always returns
/// 0, and every other type asks the club model for that club's own value. Both methods share this
/// switch, so a game type that needs special handling must be added to each of them.
/// </summary>
public class ClubService
{
    private GameTypeModel _gameTypeModel;
    private IClubModel _clubModel;
    private GameImprovementModel _gameImprovementModel;

    public ClubService(GameTypeModel gameTypeModel, IClubModel clubModel, GameImprovementModel gameImprovementModel)
    {
        _gameTypeModel = gameTypeModel;
        _clubModel = clubModel;
        _gameImprovementModel = gameImprovementModel;
    }
    
    public int GetClubColorIndex(ClubInfo club)
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping: return _gameImprovementModel.CurrentPoint;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix: return _gameImprovementModel.CurrentPoint;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment: return 0;
            default: return _clubModel.GetClubsColor(club);
        }
    }

    public int GetClubIndex(ClubInfo club)
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping: return _gameImprovementModel.CurrentPoint;
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix: return _gameImprovementModel.CurrentPoint;
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment: return 0;
            default: return _clubModel.GetClubsIndex(club);
        }
    }
}

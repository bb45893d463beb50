/// <summary>
/// Pushes the club of whatever item the current improvement game is focused on into the club
/// pop-up. SetClub reads the game-rules type, takes ClubInfo from the bag-mapping active point, the
/// skills-assessment active target or the wedge-matrix active point, and hands it to the pop-up
/// manager.
/// </summary>
public class ClubController
{
    private GameTypeModel _gameTypeModel;
    private GameUIHolder _gameUiHolder;
    private GameImprovementModel _gameImprovementModel;

    public ClubController(GameTypeModel gameTypeModel, GameUIHolder gameUiHolder, GameImprovementModel gameImprovementModel)
    {
        this._gameTypeModel = gameTypeModel;
        this._gameUiHolder = gameUiHolder;
        this._gameImprovementModel = gameImprovementModel;
    }

    public void SetClub()
    {
        // Any other game type matches no case, so the pop-up keeps its current club.
        switch (this._gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                {
                    this._gameUiHolder.ClubPopUpManager.SetClub(this._gameImprovementModel.BagMappingActivePoint.ClubInfo);
                    break;
                }
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                {
                    this._gameUiHolder.ClubPopUpManager.SetClub(this._gameImprovementModel.SAActiveTarget.ClubInfo);
                    break;
                }
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                {
                    this._gameUiHolder.ClubPopUpManager.SetClub(this._gameImprovementModel.WedgeMatrixActivePoint.ClubInfo);
                    break;
                }
        }
    }
}

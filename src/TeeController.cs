/*
 * Decides whether the tee is ready for the next shot under the current game rules. PrepareTee
 * delegates to the controller or game type for that mode. Each challenge mode requires
 * ChallengesGameController.PrepareTee to succeed before asking its own game type. The controller
 * and game-type properties are assigned from outside and must be set for whichever mode is active.
 * MoveTee allows tee movement freely outside the improvement modes.
 */
using UnityEngine;

public class TeeController
{
    #region Init
    
    private GameTypeModel _gameTypeModel;
    private GameImprovementModel _gameImprovementModel;
    
    #endregion

    #region Properties

    public ChallengesGameController ChallengesGameController { get; set; }
    public GameImprovementController GameImprovementController { get; set; }
    public PracticeGameType PracticeGameType { get; set; }
    public ClosestToPinGameType ClosestToPinGameType { get; set; }
    public LongDriveGameType LongDriveGameType { get; set; }
    public TargetPracticeGameType TargetPracticeGameType { get; set; }

    #endregion
    
    public TeeController(GameTypeModel gameTypeModel, GameImprovementModel gameImprovementModel)
    {
        _gameTypeModel = gameTypeModel;
        _gameImprovementModel = gameImprovementModel;
    }

    /// <summary>
    /// Game types not listed are treated as ready.
    /// </summary>
    public bool PrepareTee()
    {
        switch (_gameTypeModel.CurrentGameType)
        {
            case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
            case GameTypeModel.GAME_RULES_TYPE.BagMapping:
            case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                return GameImprovementController.PrepareTee();
            case GameTypeModel.GAME_RULES_TYPE.LongDrive:
                if (!ChallengesGameController.PrepareTee())
                {
                    return false;
                }

                return LongDriveGameType.PrepareTee();
            case GameTypeModel.GAME_RULES_TYPE.ClosestToPin:
                if (!ChallengesGameController.PrepareTee())
                {
                    return false;
                }

                return ClosestToPinGameType.PrepareTee();
            case GameTypeModel.GAME_RULES_TYPE.Bullseye:
                if (!ChallengesGameController.PrepareTee())
                {
                    return false;
                }

                return TargetPracticeGameType.PrepareTee();
            case GameTypeModel.GAME_RULES_TYPE.Practice:
                return PracticeGameType.PrepareTee();
        }

        return true;
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||. So the result is true for any type other than WedgeMatrix,
    /// SkillsAssessment and BagMapping, and for those three only when IsReadyForShot is true.
    /// </summary>
    public bool MoveTee()
    {
        return _gameTypeModel.CurrentGameType != GameTypeModel.GAME_RULES_TYPE.WedgeMatrix &&
               _gameTypeModel.CurrentGameType != GameTypeModel.GAME_RULES_TYPE.SkillsAssessment && 
               _gameTypeModel.CurrentGameType != GameTypeModel.GAME_RULES_TYPE.BagMapping ||
               _gameImprovementModel.IsReadyForShot;
    }
}

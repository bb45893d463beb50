/*
 * Holds state for bag mapping, wedge matrix and skills assessment: a zero-based current point, a
 * one-based shot count, the game data and the active point or target. Each type-dependent property
 * reads CurrentGameType from the shared GameTypeModel when it is accessed, so its answer follows
 * that model with no refresh call. The active-point getters index the matching game data with
 * CurrentPoint. NextPointNumber and IsCurrentTargetTheLastOne build on these getters.
 */
using UnityEngine;

public class GameImprovementModel
{
    //Keep it int until target selection
    public const int InitialTargetIndex = -1;
    /// <summary>
    /// Shots are counted from one, unlike points, which start at InitialTargetIndex.
    /// </summary>
    public const int InitialShotIndex = 1;

    public const float NextPointPopUpDelay = 3.5f;

    private const string BagMappingNewGameButtonNameString = "BagMapping_NewBagMapping";
    private const string WedgeMatrixNewGameButtonNameString = "WedgeMatrix_NewWedgeMatrix";
    private const string SkillsAssessmentNewGameButtonNameString = "SkillsAssessment_NewAssesment";

    private const string BagMappingRestartGameButtonNameString = "BagMapping_RepeatBagMapping";
    private const string SkillsAssessmentRestartGameButtonNameString = "SkillsAssessment_RepeatAssesment";
    private const string WedgeMatrixRestartGameButtonNameString = "WedgeMatrix_RepeatWedgeMatrix";

    private GameTypeModel _gameTypeModel;

    public Data.Activity SubActivity { get; set; }

    public bool IsReadyForShot{ get; set; }

    public bool SetupCompleted { get; set; }

    public int CurrentShot { get; set; }
    public int MaxShotsPerPoint { get; set; }
    public int MaxBestShotsSelected { get; set; }

    public int CurrentPoint { get; set; }

    public bool IsGameCompleted { get; set; }

    public bool IsHitResultDisplayed { get; set; }

    /// <summary>
    /// True exactly when CurrentShot equals MaxShotsPerPoint. With 5 shots per point it is true on
    /// shot 5 only, and a count past the maximum reads false.
    /// </summary>
    public bool IsCurrentShotTheLastOne { get { return CurrentShot == MaxShotsPerPoint; } }

    /// <summary>
    /// Returns a one-based point number. In wedge matrix, a negative CurrentPoint gives 1. With
    /// CurrentPoint 2, the last swing gives 4 (the following point) and an earlier swing gives 3
    /// (the same point). Every other game type gives CurrentPoint + 2, the following point.
    /// </summary>
    public int NextPointNumber
    {
        get
        {
            if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.WedgeMatrix)
            {
                if (CurrentPoint < 0)
                {
                    return 1;
                }

                if (WedgeMatrixActivePoint.IsLastSwing)
                    return CurrentPoint + 1 + 1;

                return CurrentPoint + 1;
            }

            return CurrentPoint + 1 + 1;
        }
    }

    /// <summary>
    /// Compares the zero-based CurrentPoint with the last list index. Wedge matrix also requires
    /// the last swing of that point, and types without a list read false.
    /// </summary>
    public bool IsCurrentTargetTheLastOne
    {
        get
        {
            switch (_gameTypeModel.CurrentGameType)
            {
                case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                    return CurrentPoint == BagMappingGameData.Points.Count - 1;
                case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                    return WedgeMatrixActivePoint.IsLastSwing && CurrentPoint == WedgeMatrixGameData.Points.Count - 1;
                case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                    return CurrentPoint == SkillsAssessmentGameData.Targets.Count - 1;
                default:
                    return false;
            }
        }
    }

    public WedgeMatrixGameData WedgeMatrixGameData { get; set; }
    public SAGameData SkillsAssessmentGameData { get; set; }
    public BagMappingGameData BagMappingGameData { get; set; }

    public BagMappingPointSetup BagMappingActivePoint 
    {
        get
        {
            // Returns null before a target is selected (CurrentPoint -1) or when there are no
            // points. The wedge matrix and skills assessment getters follow the same rule.
            if(BagMappingGameData.Points == null || BagMappingGameData.Points.Count == 0 || CurrentPoint < 0)
            {
                return null;
            }
            return BagMappingGameData.Points[CurrentPoint];
        }
    }

    public WedgeMatrixPointSetup WedgeMatrixActivePoint
    {
        get
        {
            if (WedgeMatrixGameData.Points == null || WedgeMatrixGameData.Points.Count == 0 || CurrentPoint < 0)
            {
                return null;
            }
            return WedgeMatrixGameData.Points[CurrentPoint];
        }
    }

    public SkillAssessmentTargetSetup SAActiveTarget
    {
        get
        {
            if(SkillsAssessmentGameData.Targets == null 
                || SkillsAssessmentGameData.Targets.Count == 0 
                || CurrentPoint < 0)
            {
                return null;
            }
            return SkillsAssessmentGameData.Targets[CurrentPoint];
        }
    }

    /// <summary>
    /// Keeps a reference to the shared model, not a copy of its game type.
    /// </summary>
    public GameImprovementModel(GameTypeModel gameTypeModel)
    {
        _gameTypeModel = gameTypeModel;
    }

    public string NewGameButtonName
    {
        get
        {
            switch (_gameTypeModel.CurrentGameType)
            {
                case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                    return BagMappingNewGameButtonNameString;
                case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                    return WedgeMatrixNewGameButtonNameString;
                case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                    return SkillsAssessmentNewGameButtonNameString;
                default:
                    // Game types without an improvement menu get an empty button name.
                    return string.Empty;

            }
        }
    }

    public string RestartGameButtonName
    {
        get
        {
            switch (_gameTypeModel.CurrentGameType)
            {
                case GameTypeModel.GAME_RULES_TYPE.BagMapping:
                    return BagMappingRestartGameButtonNameString;
                case GameTypeModel.GAME_RULES_TYPE.WedgeMatrix:
                    return WedgeMatrixRestartGameButtonNameString;
                case GameTypeModel.GAME_RULES_TYPE.SkillsAssessment:
                    return SkillsAssessmentRestartGameButtonNameString;
                default:
                    return string.Empty;
            }
        }
    }
}

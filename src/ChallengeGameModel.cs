/*
 * Holds challenge-game settings and per-game state: target radius for each difficulty, ring
 * scalars, menu button names, the scorecard, the pre-shot timer and score tracking.
 */
using System;
using System.Collections.Generic;

public class ChallengeGameModel
{
    public const float RadiusEasy = 30f;
    public const float RadiusMedium = 15f;
    public const float RadiusHard = 7.5f;

    /// <summary>
    /// The scalars grow from the bullseye outward, and the outer ring's scalar is exactly 1.0.
    /// </summary>
    public const float BullseyeRadiusScalar = 0.337524f;
    public const float Ring01_RadiusScalar = 0.668431f;
    public const float Ring02_RadiusScalar = 1.0f;

    public const string ScoringModeKey = "ScoringMode";
    public const string GameModeFlagKey = "GameModeFlag";
    
    public const string RestartChallengeGameButtonName = "Menu_RepeatChallenge";
    public const string NewChallengeGameButtonName = "Menu_NewChallenge";
    public const string ExitChallengeGameButtonName = "Menu_Exit";

    public float FieldWidthYards;
    public bool IsPillPanelWasShowing;

    public float BullseyeRadiusYards;
    public float Ring01_RadiusYards;
    public float Ring02_RadiusYards;

    public CGameScoreCard ScoreCard { get; set; }

    public CKitchenTimer KtPreShotTimer { get; set; }

    public GrassModel.GrassType SavedGroundConditionSetting { get; set; }

    public float LastShotScore { get; set; }

    /// <summary>
    /// It is created at declaration, so it starts empty rather than null. Each int key maps to a
    /// score paired with its ball.
    /// </summary>
    public Dictionary<int, Tuple<float, CBall>> BestShotsScore = new Dictionary<int, Tuple<float, CBall>>();

}

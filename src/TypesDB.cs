/*
 * Converts between a game mode (GAME_RULES_TYPE) and the activity type codes saved with its
 * results. GetGameType and GetActivitySubType together give the TypeId and SubTypeId pair for a
 * main activity, and GetGameRulesType reads a SubTypeId back into a mode. For the six modes listed
 * in the switches, saving and reading back returns the same mode. Any other mode is saved as
 * Practice/200 and reads back as Practice.
 */
using static GameTypeModel;

/// <summary>
/// Type codes stored in Activity.TypeId and Activity.SubTypeId. A main activity has the game type
/// and sub-type of its game mode; practice-area sub-activities use PracticeArea with a
/// PracticeAreaFieldType (201-209) as sub-type.
/// </summary>
public static class TypesDB
{
    /// <summary>
    /// These numbers are what gets stored, so renumbering a member would change how activities
    /// already saved are read.
    /// </summary>
    public enum GameType
    {
        Practice = 100,
        PracticeArea = 101,
        Challenge = 102,
        GameImprovement = 103
    }

    /// <summary>
    /// Game-improvement sub-types sit beside Practice in the 200s, and challenges are in the 300s.
    /// </summary>
    public enum ActivitySubType
    {
        Practice = 200,
        SkillsAssessment = 201,
        BagMapping = 202,
        WedgeMatrix = 203,
        LongDrive = 301,
        ClosestToPin = 302,
        TargetPractice = 303
    }

    /// <summary>
    /// Never returns PracticeArea, which is only used for sub-activities.
    /// </summary>
    internal static GameType GetGameType(GAME_RULES_TYPE rulesType)
    {
        switch (rulesType)
        {
            case GAME_RULES_TYPE.LongDrive:
            case GAME_RULES_TYPE.ClosestToPin:
            case GAME_RULES_TYPE.Bullseye:
                return GameType.Challenge;
            case GAME_RULES_TYPE.SkillsAssessment:
            case GAME_RULES_TYPE.BagMapping:
            case GAME_RULES_TYPE.WedgeMatrix:
                return GameType.GameImprovement;
            default:
                return GameType.Practice;
        }
    }

    /// <summary>
    /// Bullseye is stored under the name TargetPractice, code 303.
    /// </summary>
    internal static ActivitySubType GetActivitySubType(GAME_RULES_TYPE rulesType)
    {
        switch (rulesType)
        {
            case GAME_RULES_TYPE.LongDrive:
                return ActivitySubType.LongDrive;
            case GAME_RULES_TYPE.ClosestToPin:
                return ActivitySubType.ClosestToPin;
            case GAME_RULES_TYPE.Bullseye:
                return ActivitySubType.TargetPractice;
            case GAME_RULES_TYPE.SkillsAssessment:
                return ActivitySubType.SkillsAssessment;
            case GAME_RULES_TYPE.BagMapping:
                return ActivitySubType.BagMapping;
            case GAME_RULES_TYPE.WedgeMatrix:
                return ActivitySubType.WedgeMatrix;
            default:
                return ActivitySubType.Practice;
        }
    }

    /// <summary>
    /// The game mode of a main activity; Practice for any code it does not know.
    /// </summary>
    internal static GAME_RULES_TYPE GetGameRulesType(int subTypeId)
    {
        // Casting an unknown code does not throw; it falls to default. For example, 209 gives
        // Practice. Pass only a main activity's sub-type: PracticeArea sub-types 201-203 share
        // codes with SkillsAssessment, BagMapping and WedgeMatrix.
        switch ((ActivitySubType)subTypeId)
        {
            case ActivitySubType.LongDrive:
                return GAME_RULES_TYPE.LongDrive;
            case ActivitySubType.ClosestToPin:
                return GAME_RULES_TYPE.ClosestToPin;
            case ActivitySubType.TargetPractice:
                return GAME_RULES_TYPE.Bullseye;
            case ActivitySubType.SkillsAssessment:
                return GAME_RULES_TYPE.SkillsAssessment;
            case ActivitySubType.BagMapping:
                return GAME_RULES_TYPE.BagMapping;
            case ActivitySubType.WedgeMatrix:
                return GAME_RULES_TYPE.WedgeMatrix;
            default:
                return GAME_RULES_TYPE.Practice;
        }
    }
}

/*
 * Holds the current game rules type, which controllers and models branch on.
 */
using UnityEngine;

public class GameTypeModel
{
    public enum GAME_RULES_TYPE
    {
        None,
        Practice,
        LongDrive,
        ClosestToPin,
        Bullseye,
        SkillsAssessment,
        BagMapping,
        WedgeMatrix,
    }

    private GAME_RULES_TYPE _currentGameType;
    public GAME_RULES_TYPE CurrentGameType 
    { 
        get { return _currentGameType; } 
        // Logs every assignment, including setting the same type again.
        set 
        { 
            _currentGameType = value; 
            AppLog.Log("GameType " + _currentGameType.ToString());
        }
    }
}

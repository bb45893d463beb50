using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the representation of rounds and turns
/// </summary>
public class RoundsAndTurnsView : MonoBehaviour
{
    [SerializeField]
    private Text _shotNumberTxt = null;
    [SerializeField]
    private Text _playerNameTxt = null;

    [SerializeField]
    private TurnItemView _shotItemMaster = null;

    private List<TurnItemView> _turnItemsList;

    /// <summary>
    /// This field is static, so every instance shares the model set by the most recent Init.
    /// </summary>
    private static GameTypeModel _gameTypeModel;
    private int _roundsNumber;

    /// <summary>
    /// Inits this view to be used
    /// </summary>
    /// <param name="roundsNumber">number of rounds in this game</param>
    /// <param name="gameTypeModel">game type model reference</param>
    public void Init(int roundsNumber, GameTypeModel gameTypeModel)
    {
        _gameTypeModel = gameTypeModel;
        _roundsNumber = roundsNumber;
        transform.SetSiblingIndex(3);

        _shotNumberTxt.SetLocalizedTextFormat("ChallengesMisc_Shot", new object[] { 1 });
        _playerNameTxt.text = string.Empty;
        _turnItemsList = new List<TurnItemView>();

        for (int i = 0; i < _roundsNumber; ++i)
        {
            // One turn item is cloned per round, numbered from 1.
            TurnItemView newShotItem = _shotItemMaster.CloneItself(true);
            newShotItem.SetRoundNumber(i + 1);
            _turnItemsList.Add(newShotItem);
        }
    }

    /// <summary>
    /// Reinits this view
    /// </summary>
    /// <param name="roundsNumber">new number of rounds in this game</param>
    public void ReInit(int roundsNumber)
    {
        _roundsNumber = roundsNumber;

        //recreate the items of this game
        foreach (TurnItemView i in _turnItemsList)
        {
            // Destroy is deferred until the end of the frame, but the list is cleared right away,
            // so no stale reference remains.
            Destroy(i.gameObject);
        }
        _turnItemsList.Clear();

        for (int i = 0; i < _roundsNumber; ++i)
        {
            TurnItemView newShotItem = _shotItemMaster.CloneItself(true);
            newShotItem.SetRoundNumber(i + 1);
            _turnItemsList.Add(newShotItem);
        }
    }


    /// <summary>
    /// Resets itself
    /// </summary>
    public void Reset()
    {
        foreach (TurnItemView item in _turnItemsList)
        {
            item.Reset();
        }
    }

    /// <summary>
    /// Destroys this shot item
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Checks whether this item is active or not
    /// </summary>
    /// <returns></returns>
    public bool IsActive()
    {
        return gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Sets the shots and scores according to the provided data
    /// </summary>
    /// <param name="playerName">player name</param>
    /// <param name="roundScores">round scores list</param>
    /// <param name="maxRounds">number of maximum rounds</param>
    /// <param name="pointsType">points type</param>
    /// <param name="currentRound">current round</param>
    public void SetRoundsAndScores(string playerName, IList<float> roundScores, int maxRounds, CGameScoreCard.POINTS_TYPE pointsType, uint currentRound)
    {
        _shotNumberTxt.SetLocalizedTextFormat("ChallengesMisc_Shot", new object[] { currentRound });
        _playerNameTxt.text = playerName;

        // Clears all items first, so rounds with no score show the no-score icon.
        Reset();

        for (int i = 0; i < _turnItemsList.Count; ++i)
        {
            if (i < roundScores.Count)
            {
                // Scores beyond the item count are dropped, and items beyond the score count stay
                // reset.
                string score = roundScores[i].ToString();
                if (pointsType == CGameScoreCard.POINTS_TYPE.INCHES)
                {
                    //special handling for the formatting of the closest-to-pin points
                    score = CGameScoreCard.GetFormattedScore(roundScores[i], pointsType);
                }

                //special handling of 0 in the longdrive
                if (_gameTypeModel.CurrentGameType == GameTypeModel.GAME_RULES_TYPE.LongDrive && roundScores[i].NearEquals(0f, 4))
                {
                    score = "OB";
                }

                // Units are shown only when there are exactly 3 rounds.
                if (maxRounds == 3)
                {
                    _turnItemsList[i].SetRoundScore(score, score.Equals("OB") ? "" :  GetUnits(pointsType));
                }
                else
                {
                    _turnItemsList[i].SetRoundScore(score, "");
                }
            }
        }
    }

    /// <summary>
    /// Gets the units for the provided poitns string
    /// </summary>
    /// <param name="pointsType">points to get the units from</param>
    /// <returns>corresponding unit</returns>
    private string GetUnits(CGameScoreCard.POINTS_TYPE pointsType)
    {
        switch (pointsType)
        {
            case CGameScoreCard.POINTS_TYPE.INCHES:
                return string.Empty;
            case CGameScoreCard.POINTS_TYPE.POINTS:
                return "PTS";
            case CGameScoreCard.POINTS_TYPE.YARDS:
                return UnitsConverter.CurrentDistanceUnitsShort;
            default:
                return string.Empty;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the view of a score in a round
/// </summary>
public class TurnItemView : MonoBehaviour
{
    [SerializeField]
    private Text _roundNumberTxt = null;
    [SerializeField]
    private Text _roundScoreTxt = null;
    [SerializeField]
    private Text _roundScoreUnitsTxt = null;
    [SerializeField]
    private GameObject _noScoreIcon = null;

    /// <summary>
    /// Clones itself
    /// </summary>
    /// <param name="reset">flag denoting whether the clone should be reset</param>
    /// <returns>cloned itself</returns>
    public TurnItemView CloneItself(bool reset)
    {
        GameObject clonedGo = Instantiate(gameObject, transform.parent);
        clonedGo.SetActive(true);
        TurnItemView newItem = clonedGo.GetComponent<TurnItemView>();
        if (reset)
        {
            newItem.Reset();
        }
        return newItem;
    }

    /// <summary>
    /// Sets round number
    /// </summary>
    /// <param name="roundNumber">round number</param>
    public void SetRoundNumber(int roundNumber)
    {
        _roundNumberTxt.text = string.Format("{0}", roundNumber);
    }

    /// <summary>
    /// Sets the score of a round
    /// </summary>
    /// <param name="score">score of a round</param>
    /// <param name="units">units of the score</param>
    public void SetRoundScore(string score, string units = "")
    {
        _roundScoreTxt.text = score;
        _roundScoreTxt.gameObject.SetActive(true);
        _noScoreIcon.SetActive(false);
        // An empty unit string hides the units label completely.
        _roundScoreUnitsTxt.gameObject.SetActive(!string.IsNullOrEmpty(units));
        _roundScoreUnitsTxt.text = units;
    }

    /// <summary>
    /// Resets this instance
    /// </summary>
    public void Reset()
    {
        _roundScoreTxt.gameObject.SetActive(false);
        _roundScoreUnitsTxt.gameObject.SetActive(false);
        // Reset leaves the round number text untouched.
        _noScoreIcon.gameObject.SetActive(true);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the mini leaderboard of a game
/// </summary>
public class MiniScoreBoardManager : MonoBehaviour
{  
    /// <summary>
    /// Localized keys for lables
    /// </summary>
    private const string SPHeader = "ChallengeCTP_Top3";
    private const string SPHeaderColumn01 = "ChallengeCTP_Date";
    private const string SPHeaderColumn02 = "ChallengeCTP_Score";
    private const string MPHeader = "ChallengeCTP_Leaderboard";
    private const string MPHeaderColumn01 = "ChallengeCTP_PlayerName";
    private const string MPHeaderColumn02 = "ChallengeCTP_Score";

    [SerializeField]
    private Text _headerLabel = null;
    [SerializeField]
    private MiniScoreBoardRow headerRow = null;
    [SerializeField]
    private MiniScoreBoardRow[] _rows = null;

    /// <summary>
    /// Inity
    /// </summary>
    public void Init()
    {
        // The fixed sibling index sets this board's draw order among its siblings.
        transform.SetSiblingIndex(4);
    }

    /// <summary>
    /// Sets up the leaderboard
    /// </summary>
    /// <param name="isSinglePlayer">flag to determine what type of leaderboard it is</param>
    public void SetUp(bool isSinglePlayer)
    {
        //the setup is specific to the gamemode
        if (isSinglePlayer)
        {
            _headerLabel.SetLocalizedText(SPHeader);
            UpdateHeaderRow(0, SPHeaderColumn01);
            UpdateHeaderRow(1, SPHeaderColumn02);
        }
        else
        {
            _headerLabel.SetLocalizedText(MPHeader);
            UpdateHeaderRow(0, MPHeaderColumn01);
            UpdateHeaderRow(1, MPHeaderColumn02);
        }

        //resets all rows
        foreach (MiniScoreBoardRow row in _rows)
        {
            // Clears the data rows only; the header row keeps the labels just set.
            row.FillInRowAtColumn(0, "");
            row.FillInRowAtColumn(1, "");
        }
    }

    /// <summary>
    /// Updates header row
    /// </summary>
    /// <param name="whichColumn">column that should be updated</param>
    /// <param name="newData">string to be set</param>
    private void UpdateHeaderRow(int whichColumn, string newData)
    {
        headerRow.FillInRowAtColumn(whichColumn, newData);
    }

    /// <summary>
    /// Updates data rows
    /// </summary>
    /// <param name="whichRow">row that should be updated</param>
    /// <param name="whichColumn">column that should be updated</param>
    /// <param name="newData">string to be set</param>
    public void UpdateDataRow(int whichRow, int whichColumn, string newData)
    {
        int row = whichRow;
        // Callers pass columns 1-based, so column 1 maps to index 0.
        int column = whichColumn - 1;

        // Out-of-range rows are ignored, and so are columns through FillInRowAtColumn, instead of
        // throwing.
        if (row < 0 || row >= _rows.Length)
            return;

        _rows[row].FillInRowAtColumn(column, newData);
    }

    /// <summary>
    /// Turns this entire leaderboard visible/hidden
    /// </summary>
    /// <param name="display">flag to be set</param>
    public void Display(bool display)
    {
        gameObject.SetActive(display);
    }
}

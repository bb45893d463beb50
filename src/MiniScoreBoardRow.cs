using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the representation of a row in <see cref="MiniScoreBoardManager"/>
/// </summary>
public class MiniScoreBoardRow : MonoBehaviour
{
    [SerializeField]
    private Text[] _columns = null;

    /// <summary>
    /// Sets data in specific column
    /// </summary>
    /// <param name="whichColumn">column that should be filled</param>
    /// <param name="newData">data to be filled</param>
    public void FillInRowAtColumn(int whichColumn, string newData)
    {
        // A bad column index is silently ignored.
        if (whichColumn < 0 || whichColumn >= _columns.Length)
            return;

        // The text goes through the localized setter, so callers may pass either keys or plain
        // values.
        _columns[whichColumn].SetLocalizedText(newData);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The replay and delete buttons beside the dials; they act on the shot selected in the dials.
/// </summary>
public class ReplayDeleteView : MonoBehaviour
{
    [SerializeField]
    private Button _replayButton;
    [SerializeField]
    private Button _deleteButton;

    public void Init(CGameManager cGameManager)
    {
        _replayButton.onClick.AddListener(cGameManager.ReplaySelectedShot);
        _deleteButton.onClick.AddListener(cGameManager.DeleteSelectedShot);
        SetButtonsVisiblity(false, false);
    }

    public void SetButtonsVisiblity(bool isReplayVisible, bool isDeleteVisible)
    {
        _replayButton.gameObject.SetActive(isReplayVisible);
        _deleteButton.gameObject.SetActive(isDeleteVisible);
    }
}

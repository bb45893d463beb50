/*
 * A panel with three buttons whose labels and click actions the caller supplies through ShowInit,
 * which then pushes the panel through ScreenController. The close button and the outside close
 * button both call Hide. Hide deactivates the panel and detaches the supplied actions, so ShowInit
 * has to be called again before each showing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameExitPanelView : UIScreen
{
    [SerializeField] ButtonWithLocalizedText _newGameButton;
    [SerializeField] ButtonWithLocalizedText _repeatGameButton;
    [SerializeField] ButtonWithLocalizedText _exitButton;
    [SerializeField] Button _closeButton;
    [SerializeField] Button _outsideCloseButton;

    public bool IsActive => gameObject.activeInHierarchy;

    public void ShowInit(string newGameButtonText, string repeatGameButtonText, string exitButtonText, UnityAction newGameAction, UnityAction repeatGameAction, UnityAction exitAction)
    {
        _newGameButton.GetLocalizedText.SetLocalizedText(newGameButtonText);
        _repeatGameButton.GetLocalizedText.SetLocalizedText(repeatGameButtonText);
        _exitButton.GetLocalizedText.SetLocalizedText(exitButtonText);

        // AddListener appends rather than replaces, so clearing these listeners in Hide is what
        // keeps actions from stacking up across showings.
        _newGameButton.GetButton.onClick.AddListener(newGameAction);
        _repeatGameButton.GetButton.onClick.AddListener(repeatGameAction);
        _exitButton.GetButton.onClick.AddListener(exitAction);
        _closeButton.onClick.AddListener(OnCloseButtonClicked);
        _outsideCloseButton.onClick.AddListener(OnCloseButtonClicked);

        ScreenController.Instance.ShowScreen<GameExitPanelView>(false, ShowScreenMode.Push, "");
    }

    /// <summary>
    /// Every button is visible by default, so SetButtonsState(isRepeatGameActive: false) leaves
    /// only the new-game and exit buttons shown.
    /// </summary>
    public void SetButtonsState(bool isNewGameActive = true, bool isRepeatGameActive = true, bool isExitGameActive = true)
    {
        _newGameButton.gameObject.SetActive(isNewGameActive);
        _repeatGameButton.gameObject.SetActive(isRepeatGameActive);
        _exitButton.gameObject.SetActive(isExitGameActive);
    }

    public override void Hide()
    {
        gameObject.SetActive(false);
        // Only the three action buttons are cleared here, and the close listeners stay attached.
        _newGameButton.GetButton.onClick.RemoveAllListeners();
        _repeatGameButton.GetButton.onClick.RemoveAllListeners();
        _exitButton.GetButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Closes the panel through Hide, so the action listeners are detached as well.
    /// </summary>
    private void OnCloseButtonClicked()
    {
        Hide();
    }
}

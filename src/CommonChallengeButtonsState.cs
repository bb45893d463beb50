/*
 * Sets up the navigation buttons and caption of a multi-panel challenge setup. Start builds the
 * caption table and shows the first-panel state, SetButtons wires the actions, and SetState and
 * SetCaption are called as panels change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Настройка кнопок UI.
/// </summary>
public class CommonChallengeButtonsState : MonoBehaviour
{
  private const int LettersSpacing = 40;

  [SerializeField] Button _backBtn;
  [SerializeField] Button _exitBtn;
  [SerializeField] Button _nextBtn;
  [SerializeField] Button _startGameBtn;
  [SerializeField] Text _captionTxt;
  [SerializeField] LetterSpacing _captionTxtLetterSpacing;

  Dictionary<int, string> _captionTextsDictionary;


  #region Start Callbacks

  private void Start()
  {
    _captionTxtLetterSpacing.spacing = LettersSpacing;

    // Ids 0 and 3 share a key, and SetCaption with any id outside 0 to 3 throws
    // KeyNotFoundException.
    _captionTextsDictionary = new Dictionary<int, string>
      {
        {0, "ChallengeCTP_ChooseSettings2"},
        {1, "ChallengesMisc_SelectPlayers"},
        {2, "ChallengesMisc_SelectHand"},
        {3, "ChallengeCTP_ChooseSettings2"}
      };

    SetInitialState();
  }

  #endregion

  

  #region Public Methods

  public void SetState(int currentPanelIterator, bool lastPanel)
  {
    _backBtn.gameObject.SetActive(currentPanelIterator > 0);
    _exitBtn.gameObject.SetActive(true);
    // Next shows only between the first and last panels. Example: panel 0 shows only Exit, and
    // panel 2 of four shows Back, Exit and Next.
    _nextBtn.gameObject.SetActive(lastPanel == false && currentPanelIterator > 0);
    _startGameBtn.gameObject.SetActive(lastPanel);

    EnableNextButton(true);
  }

  public void SetCaption(int captionTextId = 0)
  {
    _captionTxt.SetLocalizedText(_captionTextsDictionary[captionTextId]);
  }

  public void SetInitialState()
  {
    SetState(0, false);
    SetCaption();
  }

  public void SetButtons(UnityAction backAction, UnityAction exitAction, UnityAction nextAction, UnityAction startGameAction)
  {
    // Listeners are added, not replaced, so calling this twice makes each button run both actions.
    _backBtn.onClick.AddListener(backAction);
    _exitBtn.onClick.AddListener(exitAction);
    _nextBtn.onClick.AddListener(nextAction);
    _startGameBtn.onClick.AddListener(startGameAction);
  }

  public void EnableNextButton(bool value)
  {
    if (_nextBtn != null)
    {
      _nextBtn.interactable = value;
    }
  }

  #endregion
}

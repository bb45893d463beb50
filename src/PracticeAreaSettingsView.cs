/*
 * Settings screen for the practice area: the main content leads to greens or fairways sub-panels,
 * apply buttons hide the screen, and both dialog yes buttons shut practice down. Show saves UI
 * state and hooks every back button to restore it, and Hide unhooks them. Setup must give a
 * controller before the mode flags can be true.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PracticeAreaSettingsView : UIScreen
{
    private const string PracticeArea = "PracticeGreens_PracticeArea";
    
    [SerializeField] private GameObject _mainContent = default;
    
    [SerializeField] private PracticeGreensSettingsView _pgSettings = default;
    [SerializeField] private FairwaysSettingsView _fairwaySettings = default;
    
    [SerializeField] private Text _header = default;

    [SerializeField] private Button _applyTargetGreenButton = default;
    [SerializeField] private Button _applyFairwaysButton = default;
    [SerializeField] private Button _fairwaysButton = default;
    [SerializeField] private Button _greensButton = default;

    [SerializeField] private Button _fairwaysDialogYesButton = default;
    [SerializeField] private Button _greenDialogYesButton = default;

    [SerializeField] private UISaversContainer uiSaversContainer;

    private PracticeAreaHudView _hudView;
    private IPracticeAreaController _controller;
    
    /// <summary>
    /// Both flags are false while no controller has been given.
    /// </summary>
    public bool IsFairwayEnabled => _controller != null && _controller.IsFairwaysTurnedOn;
    public bool IsPracticeGreenEnabled => _controller != null && _controller.IsPracticeGreensTurnedOn;
    
    public UISaversContainer GetUISaversContainer => uiSaversContainer;

    public void Setup(IPracticeAreaController controller, GameUIHolder gameUiHolder)
    {
        _hudView = gameUiHolder.PracticeAreaHudView;
        
        _controller = controller;
        
        _applyTargetGreenButton.onClick.AddListener(Hide);
        _applyFairwaysButton.onClick.AddListener(Hide);

        _fairwaysButton.onClick.AddListener(FairwaysClick);
        _greensButton.onClick.AddListener(GreensClick);

        _fairwaysDialogYesButton.onClick.AddListener(BackButtonClick);
        _greenDialogYesButton.onClick.AddListener(BackButtonClick);
    }
    
    public override void Show()
    {
        gameObject.SetActive(true);

        _header.SetLocalizedTextFormat("Practice_Practice",
            DateTime.Now.ToString("dddd, MMM dd", LocalizationManager.CurrentCultureInfo));

        uiSaversContainer.SaveUISavers();
        
        // Show adds and Hide removes this listener, so back buttons restore the saved UI only
        // while the screen is open.
        BackButton?.ForEach(b => b.onClick.AddListener(uiSaversContainer.ReturnUISavers));
    }

    /// <summary>
    /// Hiding also lets the controller color the HUD settings button active when a mode is on.
    /// </summary>
    public override void Hide()
    {
        gameObject.SetActive(false);
        
        _controller?.OnHideSettings();
        
        BackButton?.ForEach(b => b.onClick.RemoveListener(uiSaversContainer.ReturnUISavers));
    }

    /// <summary>
    /// Guarded because BackButtonClick calls the controller without a null check.
    /// </summary>
    public void ShutDownGame()
    {
        if (_controller != null)
        {
            BackButtonClick();
        }
    }

    public void GreensClick()
    {
        _mainContent.SetActive(false);
        _pgSettings.Show();
    }

    public void FairwaysClick()
    {
        _mainContent.SetActive(false);
        _fairwaySettings.Show();
    }

    /// <summary>
    /// Closes both sub-panels, shuts the controller down, resets the HUD header to the practice
    /// area key, shows the main content again and restores the saved UI.
    /// </summary>
    public void BackButtonClick()
    {
        _pgSettings.Hide();
        _fairwaySettings.Hide();

        _controller.ShutDown();
        _hudView.SetHeader(PracticeArea);

        _mainContent.SetActive(true);
        
        uiSaversContainer.ReturnUISavers();
    }
}

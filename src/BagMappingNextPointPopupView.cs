/*
 * Popup announcing the next club, with a ten-second countdown that proceeds on its own. Init fills
 * the labels, rebinds the three buttons to stored callbacks and blocks closing. Show restarts the
 * countdown coroutine. Any button press or the timer expiring reopens closing before the matching
 * callback runs, and OnClose reports that flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BagMappingNextPointPopupView : UIScreen
{
    [SerializeField]
    private Text _numberOfPointLabel;
    [SerializeField]
    private Text _clubHeader;
    [SerializeField]
    private Text _clubNameLabel;
    [SerializeField]
    private Text _timerLabel;
    [SerializeField]
    private Image _clubImage;
    [SerializeField]
    private Button _proceedButton;
    [SerializeField]
    private Button _redoPrevPointButton;
    [SerializeField]
    private Button _returnToPrevShotButton;

    /// <summary>
    /// Countdown length in seconds.
    /// </summary>
    private const int DefaultTimeInterval = 10;

    /// <summary>
    /// False from Init until a button press or the timer picks an action; OnClose returns it.
    /// </summary>
    private bool canHideScreen = true;

    public System.Action _onProceedCallback;
    public System.Action _onRedoPrevCallback;
    public System.Action _onReturnToPrevCallback;

    public void Init(string clubName, int pointNumber, int maxPoints,
        System.Action onProceedCallback, System.Action onRedoCallback,
        System.Action onReturnToPrevShotCallback)
    {
        _clubHeader.SetLocalizedTextFormat("BagMapping_NextUp", pointNumber.ToString(), maxPoints.ToString());
        _numberOfPointLabel.SetLocalizedTextFormat("BagMapping_Club", pointNumber.ToString());
        _clubNameLabel.text = Club.GetLocalizedClubName(clubName);
        _clubImage.sprite = Resources.Load<Sprite>("_Textures/clubs/" + Club.GetClubHighresSpriteName(clubName));
        // Clearing listeners first stops repeated Init calls from stacking handlers on the
        // buttons.
        _proceedButton.onClick.RemoveAllListeners();
        _redoPrevPointButton.onClick.RemoveAllListeners();
        _returnToPrevShotButton.onClick.RemoveAllListeners();

        canHideScreen = false;
        _onProceedCallback = onProceedCallback;
        _onRedoPrevCallback = onRedoCallback;
        _onReturnToPrevCallback = onReturnToPrevShotCallback;
        _proceedButton.onClick.AddListener(OnProceed);
        _redoPrevPointButton.onClick.AddListener(OnRedoPrev);
        _returnToPrevShotButton.onClick.AddListener(OnReturnToPrev);
    }

    public override void Show()
    {
        // A countdown already running on a visible popup is stopped, so only one timer runs.
        if (gameObject.activeInHierarchy)
        {
            StopAllCoroutines();
        }
        gameObject.SetActive(true);
        StartCoroutine(StartTimer());
    }

    public override void Hide()
    {
        StopAllCoroutines();
        base.Hide();
    }

    private IEnumerator StartTimer()
    {
        float startTime = Time.time;
        float timePassed = 0f;
        while (timePassed < DefaultTimeInterval)
        {
            timePassed = Time.time - startTime;
            // Remaining seconds are shown with no decimals, so 3.6 left displays ":4".
            _timerLabel.text = string.Format(":{0}", (DefaultTimeInterval - timePassed).ToString("F0"));
            yield return null;
        }

        // Auto-proceeds only if the popup is still active when the countdown ends.
        if (gameObject.activeInHierarchy)
        {
            OnProceed();
        }
    }

    private void OnProceed()
    {
        // The flag is set before the callback, so a callback that closes this screen is allowed
        // to.
        canHideScreen = true;
        _onProceedCallback();
    }

    private void OnRedoPrev()
    {
        canHideScreen = true;
        _onRedoPrevCallback();
    }

    private void OnReturnToPrev()
    {
        canHideScreen = true;
        _onReturnToPrevCallback();
    }

    public override bool OnClose()
    {
        return canHideScreen;
    }
}

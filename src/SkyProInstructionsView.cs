/*
 * Screen with a slider used as an on/off switch for the sensor and an indicator for its ready
 * state. On enable the slider is synced from SkyProBLEManager.IsRunning, and a press through the
 * first EventTrigger entry flips it. Each value change passes on/off to the callback registered
 * through RegisterDalviRelEnablingCallback, so the screen itself starts nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkyProInstructionsView : UIScreen
{
    [SerializeField] private Slider _skyProSlider;
    [SerializeField] private GameObject _conectionIndicator;

    private Action<bool> _callback;

    private void Start()
    {
        var trigger = _skyProSlider.GetComponent<EventTrigger>();
        // A press flips the value between 0 and 1 instead of setting it from the press position.
        trigger.triggers[0].callback.AddListener((_) =>
        {
            _skyProSlider.value = _skyProSlider.value >= 1 ? 0 : 1;
        });
    }

    private void OnEnable()
    {
        _skyProSlider.onValueChanged.AddListener(OnSkyProSliderChanged);
        // The listener is added before syncing, so a sync that changes the value also reaches the
        // callback.
        _skyProSlider.value = SkyProBLEManager.IsRunning ? 1 : 0;
    }

    private void OnDisable()
    {
        _skyProSlider.onValueChanged.RemoveListener(OnSkyProSliderChanged);
    }

    public void RegisterDalviRelEnablingCallback(Action<bool> callback)
    {
        _callback = callback;
    }

    public void SetReadyStatus(bool ready)
    {
        _conectionIndicator.SetActive(ready);
    }

    private void OnSkyProSliderChanged(float val)
    {
        // The slider's own value is read, and anything at 1 or above counts as on. Without a
        // registered callback the change goes nowhere.
        var value = _skyProSlider.value >= 1;
        if (_callback != null)
        {
            _callback(value);
        }

    }
}

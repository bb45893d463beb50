/*
 * Slider switch that, if marked as the player's, tells game settings the handedness (true when at
 * or below half) at start and on each change.
 */
using UnityEngine;

public class CustomSwitch : SliderToggle
{
    [SerializeField] private bool _isPlayer;

    protected override void Start()
    {
        base.Start();
        onValueChanged.AddListener(OnValueChanged);
        OnValueChanged(value);
    }

    private void OnValueChanged(float newVal)
    {
        if (_isPlayer && Controllers.CGameManager != null)
        {
            Controllers.GameUIHolder.GameSettings.UpdateHandnessValue(value <= 0.5f);
        }
    }
}

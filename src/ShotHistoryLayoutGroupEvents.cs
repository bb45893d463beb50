/*
 * Relays each toggle change as OnShowExtendedEvent to the subscribed header and item layout
 * groups.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShotHistoryLayoutGroupEvents : MonoBehaviour
{
    [SerializeField]
    private Toggle _showToggle;

    public Action<bool> OnShowExtendedEvent;

    private void Start()
    {
        _showToggle.onValueChanged.AddListener(ShowExtendedShotHistory);
    }

    public void ShowExtendedShotHistory(bool show)
    {
        OnShowExtendedEvent?.Invoke(show);
    }
}

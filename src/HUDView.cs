/*
 * Wires a supplied action to the serialized pause button's click event.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDView : MonoBehaviour
{
    [SerializeField] private Button _pauseButton;

    public void SetPauseButtonListener(System.Action action)
    {
        _pauseButton.onClick.AddListener(() => action());
    }
}

/*
 * Tints an icon from LoginManager.IsInternetAvailable while the object is enabled. Each coroutine
 * pass sets the colour, waits 0.5 s and starts the next pass, so it keeps polling until OnDisable
 * stops the chain.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InternetConnectionView : MonoBehaviour
{
    [SerializeField]
    private Image _icon = default;

    [SerializeField]
    private Color _unavailableColor = default, _availableColor = default;

    private void OnEnable()
    {
        StartCoroutine(UpdateIconCoroutine());
    }

    private IEnumerator UpdateIconCoroutine()
    {
        _icon.color = LoginManager.IsInternetAvailable ? _availableColor : _unavailableColor;
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(UpdateIconCoroutine());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}

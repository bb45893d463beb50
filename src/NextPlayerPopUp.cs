using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the representation of a popup that notifies about the next player in a multiplayer game
/// </summary>
public class NextPlayerPopUp : MonoBehaviour
{
    private const float FadeTime = 0.5f;

    /// <summary>
    /// Path to the prefab
    /// </summary>
    private const string PrefabPath = "Prefabs/NextPlayerPopUp";

    [SerializeField]
    private Text _roundTxt = null;
    [SerializeField]
    private Text _playerLabel = null;

    private CanvasGroup _toggleObject;
    private bool _isActive = false;
    private Coroutine _fade;

    /// <summary>
    /// Creates an instance of this popup
    /// </summary>
    /// <returns>instance of this popup</returns>
    public static NextPlayerPopUp Create()
    {
        GameObject prefabGo = Resources.Load<GameObject>(PrefabPath);
        if (prefabGo == null)
        {
            return null;
        }
        // Needs an object tagged MainCanvas; if there is none, the lookup returns null and the
        // next line throws.
        GameObject canvasGo = GameObject.FindGameObjectWithTag("MainCanvas");
        return Instantiate(prefabGo, canvasGo.transform).GetComponent<NextPlayerPopUp>();
    }

    private void Awake()
    {
        // Awake expects a CanvasGroup on the first child; that child is what gets shown and faded.
        _toggleObject = transform.GetChild(0).GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Sets this popup visible with a fading effect using the provided data
    /// </summary>
    /// <param name="round">round to be displayed</param>
    /// <param name="name">player</param>
    public void SetPlayerFade(string round, string name)
    {
        _roundTxt.text = round;
        _playerLabel.text = name;

        // Called every frame while the popup is due: once shown, only the texts change and the fade
        // in runs on.
        if (_isActive)
        {
            return;
        }

        StopFade();
        _toggleObject.alpha = 0;
        _toggleObject.gameObject.SetActive(true);
        _isActive = true;

        // Coroutines cannot start on an inactive object; in that case the popup stays visible at
        // alpha 0.
        if (gameObject.activeInHierarchy)
        {
            _fade = StartCoroutine(FadeIn());
        }
    }

    /// <summary>
    /// Sets this popup visible with the provided data
    /// </summary>
    /// <param name="round">round to be displayed</param>
    /// <param name="name">player</param>
    public void SetPlayer(string round, string name)
    {
        _roundTxt.text = round;
        _playerLabel.text = name;
        StopFade();
        _toggleObject.alpha = 1f;
        _toggleObject.gameObject.SetActive(true);
        _isActive = true;
    }

    /// <summary>
    /// Turns off this popup
    /// </summary>
    public void TurnOffPopUp()
    {
        if (!_isActive)
        {
            return;
        }
        // Any running fade is stopped first, so only one coroutine writes alpha at a time, and the
        // popup counts as off from here, so showing it again stops the fade out.
        _isActive = false;
        StopFade();
        _fade = StartCoroutine(FadeOut());
    }

    /// <summary>
    /// Stops the fade that is currently running, if any
    /// </summary>
    private void StopFade()
    {
        if (_fade != null)
        {
            StopCoroutine(_fade);
            _fade = null;
        }
    }


    /// <summary>
    /// Fades the popup out
    /// </summary>
    /// <returns>null</returns>
    private IEnumerator FadeOut()
    {
        float a = _toggleObject.alpha;
        // Each frame advances f by deltaTime / 0.5, so at 60 fps the fade takes about 30 frames;
        // it lerps from the alpha it started at.
        for (float f = 0f; f < 1f; f += Time.deltaTime / FadeTime)
        {
            float t = Mathf.Lerp(a, 0f, f);
            _toggleObject.alpha = t;
            yield return null;
        }
        // The child is hidden only after the full fade.
        _toggleObject.gameObject.SetActive(false);
        _isActive = false;
    }

    /// <summary>
    /// Fades the popup int
    /// </summary>
    /// <returns></returns>
    private IEnumerator FadeIn()
    {
        float a = _toggleObject.alpha;

        for (float f = 0f; f < 1f; f += Time.deltaTime / FadeTime)
        {
            float t = Mathf.Lerp(a, 1f, f);
            _toggleObject.alpha = t;
            yield return null;
        }
    }
}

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

        _toggleObject.alpha = 0;
        _toggleObject.gameObject.SetActive(true);
        _isActive = true;

        // Coroutines cannot start on an inactive object; in that case the popup stays visible at
        // alpha 0.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(FadeIn());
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
        // A new fade is started without stopping a running fade in, so the two coroutines can both
        // write alpha.
        StartCoroutine(FadeOut());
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
        // The child is hidden and the flag cleared only after the full fade, so a second
        // TurnOffPopUp during the fade starts another fade.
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

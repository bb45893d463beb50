using UnityEngine;

/// <summary>
/// The HUD panel that fades in while the player sets up a shot and fades out while the ball flies.
/// </summary>
public class PanelFade : MonoBehaviour
{
    private const float FadeSeconds = 0.3f;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    private float _targetAlpha = 1f;

    public void Init(GameUIHolder gameUiHolder)
    {
        _canvasGroup.alpha = _targetAlpha;
    }

    public void FadeIn()
    {
        _targetAlpha = 1f;
        _canvasGroup.blocksRaycasts = true;
    }

    public void FadeOut()
    {
        _targetAlpha = 0f;
        _canvasGroup.blocksRaycasts = false;
    }

    private void Update()
    {
        float step = Time.deltaTime / FadeSeconds;
        _canvasGroup.alpha = _canvasGroup.alpha < _targetAlpha
            ? Mathf.Min(_canvasGroup.alpha + step, _targetAlpha)
            : Mathf.Max(_canvasGroup.alpha - step, _targetAlpha);
    }
}

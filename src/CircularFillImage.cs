/*
 * Animates a radial fill on a UI Image by setting its material's _FillColor and, each frame,
 * _FillRadius sampled from an AnimationCurve. Awake clones the material, so animating one instance
 * leaves others that share it untouched. PlayFillAnimation cancels any running animation and
 * starts a new coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class CircularFillImage : MonoBehaviour
{
    private Color _lastFillColor = Color.white;
    private Image _image;
    private Material _imageMaterial;
    private readonly WaitForEndOfFrame _wait = new WaitForEndOfFrame();

    private void Awake()
    {
        _image = GetComponent<Image>();
        //Make image material unshared (clone shared material)
        var mat = Instantiate(_image.material);
        _imageMaterial = mat;
        _image.material = mat;
        _lastFillColor = _image.color;
    }

    public void PlayFillAnimation(Color fillColor, AnimationCurve curve)
    {
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }

        // If Awake has not run yet, this falls back to the image's current material, which may be
        // shared.
        if (_imageMaterial == null)
        {
            _imageMaterial = _image.material;
        }
        
        StopAllCoroutines();
        StartCoroutine(PlayAnimation(fillColor, curve));
    }

    private IEnumerator PlayAnimation(Color fillColor, AnimationCurve curve)
    {
        _imageMaterial.SetColor("_FillColor", fillColor);
        // The image colour is reset to the previous fill colour, so the new fill grows over the
        // last one.
        _image.color = _lastFillColor;
        var time = 0f;
        // The curve needs at least one key, and the time of the last key sets the duration. The
        // loop stops before time reaches that point, so the final radius is the last sample below
        // it, not necessarily the last key's value.
        var lastKeyframeTime = curve[curve.length - 1].time;

        while (time < lastKeyframeTime)
        {
            var radius = curve.Evaluate(time);
            _imageMaterial.SetFloat("_FillRadius", radius);
            time += Time.deltaTime;
            yield return _wait;
        }
        // Reached only if the coroutine runs to the end. When interrupted, the older colour stays
        // remembered.
        _lastFillColor = fillColor;
    }
}

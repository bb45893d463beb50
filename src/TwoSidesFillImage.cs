/*
 * Animates a two-sided fill on a UI Image by setting _FillColor and, each frame, _FillFactor
 * sampled from an AnimationCurve on a cloned material. PlayFillAnimation cancels any running
 * animation first. Unlike a plain loop, time is clamped so the last key's value is always applied,
 * and after each wait the image's material is marked dirty so uGUI picks up the new factor.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TwoSidesFillImage : MonoBehaviour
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

    public void Play()
    {
        // Blue fill whose factor runs linearly from 0.5 to 0 over one second.
        PlayFillAnimation(Color.blue, AnimationCurve.Linear(0, 0.5f, 1, 0));
    }
    
    public void PlayFillAnimation(Color fillColor, AnimationCurve curve)
    {
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }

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
        _image.color = _lastFillColor;
        var time = 0f;
        var lastKeyframeTime = curve[curve.length - 1].time;
        var stopPlay = false;
        while (!stopPlay)
        {
            // Once time passes the last key, it is clamped and one final pass runs. With a last
            // key at 1 and time 1.02, the curve is evaluated at exactly 1 and the loop ends.
            if (time > lastKeyframeTime)
            {
                time = lastKeyframeTime;
                stopPlay = true;
            }
            var factor = curve.Evaluate(time);
            _imageMaterial.SetFloat("_FillFactor", factor);
            time += Time.deltaTime;
            yield return _wait;
            _image.SetMaterialDirty();
        }
        // Reached only if the coroutine completes. An interrupted run keeps the older colour.
        _lastFillColor = fillColor;
    }
}

/*
 * Captures the screen area a UI RectTransform covers, as seen by this camera, into a new Texture2D
 * and passes it to a callback. MakeScreenshotOf stores the request and enables the component. The
 * OnPostRender coroutine waits for the end of the frame, reads the pixels and flags the result
 * ready. LateUpdate on a later frame delivers it, clears state, unloads unused assets and disables
 * the component. Only one request is held, so a second call before delivery replaces the target
 * and callback.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class WidgetScreenshotUGUI : MonoBehaviour
{
    private bool _takeScreenshot;
    private bool _screenshotIsReady;
    private Camera _camera;
    private RectTransform _sourceTransform;
    private Texture2D _texture;
    private System.Action<Texture2D> _callbackAction;

    private void Awake()
    {
        _camera = GetComponent<Camera>();
    }

    private void LateUpdate()
    {
        if (_screenshotIsReady)
        {
            // The texture is handed to the callback and this component drops its reference.
            _callbackAction?.Invoke(_texture);
            _texture = null;
            _screenshotIsReady = false;
            _callbackAction = null;
            
            Resources.UnloadUnusedAssets();
            
            enabled = false;
        }
    }

    private IEnumerator OnPostRender()
    {
        if (!_takeScreenshot)
            yield break;

        // ReadPixels runs after the frame has finished rendering.
        yield return new WaitForEndOfFrame();

        if (_takeScreenshot)
        {
            // The rect corners go to world space and then to screen pixels. Reading starts at the
            // min corner, so with min (100,50) and max (300,150) it reads 200x100 pixels from
            // (100,50).
            var min = _sourceTransform.TransformPoint(_sourceTransform.rect.min);
            var max = _sourceTransform.TransformPoint(_sourceTransform.rect.max);

            var minScreenSpace = _camera.WorldToScreenPoint(min);
            var maxScreenSpace = _camera.WorldToScreenPoint(max);

            var width = (int) Mathf.Abs(minScreenSpace.x - maxScreenSpace.x);
            var height = (int) Mathf.Abs(minScreenSpace.y - maxScreenSpace.y);
            
            _texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            _texture.ReadPixels(new Rect(minScreenSpace.x, minScreenSpace.y, width, height), 0, 0);
            _texture.Apply();

            _takeScreenshot = false;
            _screenshotIsReady = true;
        }
    }

    public void MakeScreenshotOf(RectTransform rTrans, System.Action<Texture2D> callback)
    {
        _sourceTransform = rTrans;
        _callbackAction = callback;
        _takeScreenshot = true;
        // LateUpdate runs only while the component is enabled, and it switches itself off after
        // delivering.
        enabled = true;
    }
}

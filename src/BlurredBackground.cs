/*
 * Enabling this object puts its Image on top of BlurManager's stack, and disabling it removes the
 * Image again. OnDisableMoveInside runs only on disables not marked as manual.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class BlurredBackground : MonoBehaviour
{
    private Image _image;

    public bool DisabledManually;
    public Action OnDisableMoveInside;
    
    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    private void OnEnable()
    {
        BlurManager.EnableBlur(_image);
    }

    private void OnDisable()
    {
        BlurManager.DisableBlurForLastImage(_image);
        
        if(!DisabledManually)
            OnDisableMoveInside?.Invoke();

        // The flag is reset after every disable, so it must be set again before each manual one.
        DisabledManually = false;
    }
}

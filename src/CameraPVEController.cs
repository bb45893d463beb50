/*
 * Turns on two image effects, bloom and vignette with chromatic aberration, at Start; both
 * references must be assigned in the Inspector.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
public class CameraPVEController : MonoBehaviour
{
    #region Inspector

    [SerializeField] private Bloom                        _bloomOptimized;
    [SerializeField] private VignetteAndChromaticAberration _vignetteAndChromaticAberration;

    #endregion
    void Start()
    {
        _bloomOptimized.enabled                = true;
        _vignetteAndChromaticAberration.enabled = true;
    }
}

// Stand-in of the legacy Standard Assets image effects (store asset, not available here): camera effects that can only be switched on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : MonoBehaviour
    {
    }

    public class VignetteAndChromaticAberration : MonoBehaviour
    {
    }
}

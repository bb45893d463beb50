// Stand-in of AlphaRaycaster (store asset, not available here): a canvas raycaster component that only stores its mode.
using UnityEngine;

public class AlphaRaycaster : MonoBehaviour
{
    public bool SelectiveMode;
}

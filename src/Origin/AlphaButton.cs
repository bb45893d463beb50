/*
 * Makes the attached Image ignore clicks on pixels whose alpha is below AlphaThreshold, read once
 * at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Origin
{
    public class AlphaButton : MonoBehaviour
    {
        public float AlphaThreshold = .1f;
        void Start()
        {
            GetComponent<Image>().alphaHitTestMinimumThreshold = AlphaThreshold;
        }
    }
}

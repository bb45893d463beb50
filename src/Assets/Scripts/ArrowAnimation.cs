using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    /// <summary>
    /// Direction arrow beside a club-data figure. The arrow image points its drawn way for a
    /// positive value and is turned half round for a negative one; it stays hidden while the value
    /// lies within the dead zone around zero.
    /// </summary>
    public class ArrowAnimation : MonoBehaviour
    {
        [SerializeField] private Image _arrowImage;

        /// <summary>
        /// With fadeIn the arrow fades in over the figure's count-up time.
        /// </summary>
        public void AnimateArrow(float value, Color32 color, float deadZone, bool fadeIn)
        {
            if (Mathf.Abs(value) <= deadZone)
            {
                ResetArrow();
                return;
            }

            _arrowImage.color = color;
            _arrowImage.rectTransform.localRotation = Quaternion.Euler(0f, 0f, value < 0f ? 180f : 0f);
            _arrowImage.enabled = true;

            if (fadeIn)
            {
                _arrowImage.CrossFadeAlpha(0f, 0f, true);
                _arrowImage.CrossFadeAlpha(1f, ClubDataView.AnimateTime, true);
            }
        }

        public void ResetArrow()
        {
            _arrowImage.enabled = false;
            _arrowImage.rectTransform.localRotation = Quaternion.identity;
        }
    }
}

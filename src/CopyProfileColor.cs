/*
 * Each time the object is enabled, it waits until the end of the frame and then tints the sibling
 * ProfileImageView with the target graphic's color. Alpha is forced to 1 unless _copyAlpha is set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ProfileImageView))]
public class CopyProfileColor : MonoBehaviour
{
    [SerializeField] private Graphic _targetGraphic;
    [SerializeField] private bool _copyAlpha;
    
    private ProfileImageView _profileImage;

    private void Awake()
    {
        _profileImage = GetComponent<ProfileImageView>();
    }

    private void OnEnable()
    {
        StartCoroutine(UpdateProfileColor());
    }

    private IEnumerator UpdateProfileColor()
    {
        // Reading the color at the end of the frame picks up any color set on the target earlier
        // in that frame.
        yield return new WaitForEndOfFrame();
        _profileImage.UpdateView(_copyAlpha ? _targetGraphic.color : new Color(_targetGraphic.color.r, _targetGraphic.color.g, _targetGraphic.color.b, 1));
    }
}

/*
 * Drives the top-down club diagram. The swing path rotates the path line, every vertical grid line
 * and the face-to-path sectors. The face-to-path angle is then applied on top of that rotation for
 * the face line and the inherited _activeClub transform. Sector fills are the angle over 360, with
 * signs and fill direction mirrored for left-handed players.
 */
using UnityEngine;

public class ClubDataRightGraphicView : ClubDataGraphicBase
{
	[SerializeField] private Transform[] _verticalGrid;

	[SerializeField] private UnityEngine.UI.Image _swingPathSectorPositive;
	[SerializeField] private UnityEngine.UI.Image _swingPathSectorNegative;
	[SerializeField] private Transform _swingPathLine;

	[SerializeField] private UnityEngine.UI.Image _faceToPathSectorPositive;
	[SerializeField] private UnityEngine.UI.Image _faceToPathSectorNegaitive;
    [SerializeField] private Transform _faceToPathLine;


    public void UpdateView(float swingPath, float faceToPath, bool isLefty)
    {
	    // Here right-handed players get the angle negated, the opposite of the loft view. For
	    // example, a right-handed 3° path rotates by -3° and fills the negative sector to 3/360,
	    // while the positive sector stays empty.
	    var swingPathAngle = Quaternion.Euler(0f, 0f, isLefty ? swingPath : -swingPath);
	    var swingPathFillValue = swingPath / 360f;

	    // swing path
	    _swingPathSectorNegative.fillOrigin = isLefty ? 1 : 3;
	    _swingPathSectorNegative.fillClockwise = !isLefty;
	    _swingPathSectorNegative.fillAmount = swingPathFillValue >= 0 ? swingPathFillValue : 0;

	    _swingPathSectorPositive.fillOrigin = isLefty ? 1 : 3;
	    _swingPathSectorPositive.fillClockwise = isLefty;
        _swingPathSectorPositive.fillAmount = swingPathFillValue <= 0 ? Mathf.Abs(swingPathFillValue) : 0;
	    _swingPathLine.localRotation = swingPathAngle;

	    foreach (var fullgrid in _verticalGrid)
	    {
		    fullgrid.localRotation = swingPathAngle;
	    }

	    _faceToPathSectorPositive.transform.localRotation = swingPathAngle;
	    _faceToPathSectorNegaitive.transform.localRotation = swingPathAngle;

        // face to path
        var faceToPathFillValue = faceToPath / 360f;
	    _faceToPathSectorNegaitive.fillClockwise = !isLefty;
	    _faceToPathSectorNegaitive.fillAmount = faceToPathFillValue >= 0 ? faceToPathFillValue : 0;

	    _faceToPathSectorPositive.fillClockwise = isLefty;
        _faceToPathSectorPositive.fillAmount = faceToPathFillValue <= 0 ? Mathf.Abs(faceToPathFillValue) : 0;
	    // Rotations about the same axis add their angles. A right-handed 3° path with -2°
	    // face-to-path gives -3° + 2° = -1°.
	    _faceToPathLine.localRotation = swingPathAngle * Quaternion.Euler(0, 0, isLefty ? faceToPath : -faceToPath);

        // active club
        _activeClub.localRotation = swingPathAngle * Quaternion.Euler(0f, 0f, isLefty ? faceToPath : -faceToPath);
    }
}

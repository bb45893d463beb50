/*
 * Drives the side-on club diagram. It rotates the loft line, the angle-of-attack line and the
 * inherited _activeClub transform, and sets radial fill sectors sized as the angle's share of a
 * full turn. Signs and fill direction are mirrored for left-handed players.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClubDataLeftGraphicView : ClubDataGraphicBase
{
	[SerializeField] private Image _dynamicLoftSector;
	[SerializeField] private Transform _dynamicLoftLine;

	[SerializeField] private Image _angleOfAttackSectorPositive;
	[SerializeField] private Image _angleOfAttackSectorNegaitive;
	[SerializeField] private Transform _angleOfAttackLine;

	public void UpdateView(float dynamicLoft, float angleOfAttack, bool isLefty)
	{
		// For left-handed players the rotation is negated to mirror the diagram. For example, 18°
		// of loft rotates by -18° and fills 18/360 = 0.05. Negative loft leaves the sector empty.
		var dynamicLoftAngle = Quaternion.Euler(0, 0, isLefty ? -dynamicLoft : dynamicLoft);
		var dynamicLoftFillValue = dynamicLoft / 360f;

		// dynamic loft
		_dynamicLoftSector.fillClockwise = isLefty;
		_dynamicLoftSector.fillAmount = dynamicLoftFillValue >= 0 ? dynamicLoftFillValue : 0;
		_dynamicLoftLine.localRotation = dynamicLoftAngle;

		// angle of attack
		var angleOfAttackFillValue = angleOfAttack / 360f;
		_angleOfAttackSectorNegaitive.fillClockwise = !isLefty;
		_angleOfAttackSectorNegaitive.fillOrigin = isLefty ? 3 : 1;
		// Only one sector shows at a time. An angle of -4° fills the negative sector to 4/360 and
		// clears the positive one, and exactly 0 leaves both empty.
		_angleOfAttackSectorNegaitive.fillAmount = angleOfAttackFillValue <= 0 ? Mathf.Abs(angleOfAttackFillValue) : 0;

		_angleOfAttackSectorPositive.fillClockwise = isLefty;
		_angleOfAttackSectorPositive.fillOrigin = isLefty ? 3 : 1;
		_angleOfAttackSectorPositive.fillAmount = angleOfAttackFillValue >= 0 ? Mathf.Abs(angleOfAttackFillValue) : 0;
		_angleOfAttackLine.localRotation = Quaternion.Euler(0, 0, isLefty ? -angleOfAttack : angleOfAttack);

		// active club
		_activeClub.localRotation = dynamicLoftAngle;
	}
}

using UnityEngine;

/// <summary>
/// Default Camera Position Behavior. It contains:
/// - static camera settings - position and rotation from the beginning of the whole camera system.
/// - optionally the camera turns to look at the ball
/// </summary>
public class CBehavior45DegreesZoom : IBehaviorInterface
{
	//Camera Positions and Rotations
	readonly Vector3 m_initialPosition = new Vector3(162f, 76f, 158f);
	readonly Vector3 m_CamRotation = new Vector3(61f, 342f, 355f);

	public CBehavior45DegreesZoom(Transform cameraTransform)
		: base(cameraTransform)
	{
	}

	public override void Init(CBall targetBall, FlightsModel model)
	{
		flightDataStorage = model;
		if (targetBall != null)
		{
			this.targetBall = targetBall;
		}
	}

	public override void CameraUpdate()
	{
		if (targetBall != null)
		{
			// Position and rotation are reapplied every frame, so the camera returns to this fixed
			// view even if something else moved it.
			m_cameraTransform.position = m_initialPosition;
			m_cameraTransform.rotation = Quaternion.Euler(m_CamRotation);

			// When enabled, LookAt replaces the fixed rotation set just above.
			if (m_lookAtTarget)
			{
				m_cameraTransform.LookAt(targetBall.transform);
			}
		}
	}
}

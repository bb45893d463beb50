/*
 * Parks the camera near the point where the ball's trajectory ends. The spot is set 1.8 units up
 * and 12 units further along z, and the camera turns toward the ball every update. The spot is
 * computed once per Init, as soon as the ball's trajectory has points.
 */
using UnityEngine;

/// <summary>
/// Static Camera Position Behavior.
/// - camera is always positioned behind ball on the ground
/// </summary>
public class CBehaviorStaticDownrange : IBehaviorInterface
{
	//camera and ball settings
	private const float CameraPositionHeightOffset = 1.8f;
	private const float CameraPositionZDistanceOffset = 12.0f;

	private Vector3 m_initialPosition;
	private Vector3 m_lerpStartPosition;
	private Vector3 _newCameraPosition;
	private bool _isPositionCalculated;
	private readonly Vector3 _camOffset = new Vector3(0.0f, 5f, 10f);
	private readonly Vector3 _ball = new Vector3(118.0f, 0.06f, 0.0f);

	public CBehaviorStaticDownrange(Transform cameraTransform)
		: base(cameraTransform)
	{
		m_initialPosition = new Vector3(118.5f, 20f, 360f);
	}

	public void SetInitialPosition(Vector3 initialPosition)
	{
		m_initialPosition = initialPosition + _camOffset;
	}
	
	public override void Init(CBall targetBall, FlightsModel model)
	{
		flightDataStorage = model;
		if (targetBall != null)
		{
			this.targetBall = targetBall;
			// Forces the next update to recompute the spot for the new shot.
			_isPositionCalculated = false;
		}
	}


	public override void CameraUpdate()
	{		
		if (targetBall != null)
		{
			// Retried every frame until the trajectory has points; until then _newCameraPosition
			// keeps its previous value, which is the zero vector before any success.
			if (!_isPositionCalculated)
			{
				CalculatePosition();
			}

			m_cameraTransform.position = _newCameraPosition;
			var newDirection = Quaternion.LookRotation(_ball - m_cameraTransform.position);
			m_cameraTransform.rotation = Quaternion.Slerp(m_cameraTransform.rotation, newDirection, Time.deltaTime * m_transitionAcceleration * m_lookAtRate * 1.0f);

			m_cameraTransform.LookAt(targetBall.transform.position);
		}
	}

	private void CalculatePosition()
	{
		if (targetBall != null)
		{
			var trajectory = targetBall.GetTrajectory();
			if (trajectory != null && trajectory.HasPoints)
			{
				// For an end position of (100, 0, 50), the camera goes to (100, 1.8, 62): the
				// end's y is replaced, not offset.
				_newCameraPosition = trajectory.EndPosition;
				_newCameraPosition.y = CameraPositionHeightOffset;
				_newCameraPosition.z += CameraPositionZDistanceOffset;
				_isPositionCalculated = true;
			}
		}
	}
}

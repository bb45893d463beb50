/*
 * Places the camera beside the stretch of ground between the ball's first bounce and its resting
 * point, and shows the ball coming down there. After each Init, the first update calls
 * CalculateCameraPoints, which caches the trajectory's start, first-bounce and end points and
 * derives a midpoint plus a sideways offset. Every update then checks how close the ball is to the
 * landing point, scaled by carry length. Within range, the camera jumps to midpoint plus offset
 * and its height rises toward EndCameraHeight. Rotation always slerps toward the ball, and the
 * flags reset in Init make the next shot recompute everything.
 */
using UnityEngine;

public class CBehaviorDynamic : IBehaviorInterface
{
	//camera and ball settings
	private const float StartCameraHeight = 1.0f;
	private const float EndCameraHeight = 5.0f;
	private const float StartCameraLiftingDistance = 100.0f;
	private const float CameraLiftSmoothing = 1.0f;
	private const float CameraOffsetMultiplier = 15.0f;

	[Range(0.0f, 100.0f)]
	private const float CameraChangeDistance = 25.0f;
	private const float CameraLookAtSpeed = 4.0f;

	private Vector3 m_initialPosition;
	private Vector3 _offsetVector;
	private Vector3 _ballCarryMidpoint;
	private float _targetCameraHeight;
	private bool _ballIsLanded;
	private bool _isPointsUpdated;
	private bool _isPointed;
	private Vector3 _lastGoodStartLocation;
	private Vector3 _lastGoodBallLanding;
	private Vector3 _lastGoodBallResting;

	public CBehaviorDynamic(Transform cameraTransform) : base(cameraTransform)
	{
		m_initialPosition = cameraTransform.position;
	}

	public void ResetCameraAnchorPosition(Transform newTransform)
	{
		m_initialPosition = newTransform.position;
	}

	public override void Init(CBall targetBall, FlightsModel model)
	{
		flightDataStorage = model;
		if (targetBall != null)
		{
			// These flags are cleared only when a ball is given, so a new shot repositions,
			// re-lifts and re-aims the camera.
			_ballIsLanded = false;
			_isPointsUpdated = false;
			_isPointed = false;
			this.targetBall = targetBall;
			m_initialPosition = targetBall.transform.position;
		}
	}

	public override void CameraUpdate()
	{
		if (targetBall == null)
		{
			return;
		}

		if (!_isPointsUpdated)
		{
			CalculateCameraPoints();
		}

		var distanceToStartLanding = (_lastGoodStartLocation - _lastGoodBallLanding).magnitude;
		// The trigger radius grows with carry: a 200-unit carry gives 200 / 100 * 25 = 50 units
		// around the landing point.
		var changeCameraDistance = distanceToStartLanding / StartCameraLiftingDistance * CameraChangeDistance;
		var checkDistance = Vector3.Distance(targetBall.transform.position, _lastGoodBallLanding);

		if (checkDistance < changeCameraDistance)
		{
			var distanceToMid = (targetBall.transform.position - m_cameraTransform.position).magnitude;
			// Once _ballIsLanded is set, the lift continues even if the ball moves farther than
			// StartCameraLiftingDistance from the camera.
			if (distanceToMid < StartCameraLiftingDistance || _ballIsLanded)
			{
				_ballIsLanded = true;
				// Moves the current camera height a Time.deltaTime fraction of the way toward
				// EndCameraHeight; the Min stops it from passing that height.
				_offsetVector.y = Mathf.Lerp(m_cameraTransform.position.y, EndCameraHeight, Time.deltaTime);
				_offsetVector.y = Mathf.Min(_offsetVector.y, EndCameraHeight);
			}
			else
			{
				_offsetVector.y = StartCameraHeight;
			}
			
			m_cameraTransform.position = _ballCarryMidpoint + _offsetVector;

			// Snaps the view to the ball only on the first placement; later frames rely on the
			// Slerp below.
			if (!_isPointed)
			{
				m_cameraTransform.LookAt(targetBall.transform);
				_isPointed = true;
			}
		}

		var newDirection = Quaternion.LookRotation(targetBall.transform.position - m_cameraTransform.position);
		m_cameraTransform.rotation = Quaternion.Slerp(m_cameraTransform.rotation, newDirection, CameraLookAtSpeed * Time.deltaTime);
	}

	private void CalculateCameraPoints()
	{
		var trajectory = targetBall.GetTrajectory();
		// Without usable trajectory points, the previously cached points are kept.
		if (trajectory != null && trajectory.HasPoints)
		{
			_lastGoodStartLocation = trajectory.StartPosition;
			_lastGoodBallLanding = trajectory.FirstBouncePosition;
			_lastGoodBallResting = trajectory.EndPosition;
		}

		Vector3 a, b;

		// Makes a the point nearer the start, so direction runs away from the tee side.
		if ((_lastGoodBallLanding - _lastGoodStartLocation).magnitude < 
		    (_lastGoodBallResting - _lastGoodStartLocation).magnitude)
		{
			a = _lastGoodBallLanding;
			b = _lastGoodBallResting;
		}
		else
		{
			a = _lastGoodBallResting;
			b = _lastGoodBallLanding;
		}

		Vector3 direction = b - a;
		float distance = direction.magnitude / 2.0f;
		direction.Normalize();
		_ballCarryMidpoint = a + direction * distance;

		Vector3 upVector = Vector3.up;
		// Crossing up with the direction gives a vector perpendicular to both, pointing sideways
		// from the landing-to-rest line.
		_offsetVector = Vector3.Cross(upVector, direction);

		// Chooses which side of the line the camera sits on, depending on whether the midpoint
		// lies at a greater x than the start.
		if (_ballCarryMidpoint.x > _lastGoodStartLocation.x)
		{
			_offsetVector *= -1;
		}

		_offsetVector *= CameraOffsetMultiplier;
		_isPointsUpdated = true;
	}
}

using UnityEngine;

public class CBehaviorFollowBehind : IBehaviorInterface
{
	public CBehaviorFollowBehind(Transform cameraTransform)
		: base(cameraTransform)
	{
		//nothing to do here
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
			//delta in distance, the difference between our current distance and the desired distance
			Vector3 delta = targetBall.transform.position - m_cameraTransform.position;
			// Distance beyond m_followRadius, which is negative inside it. For example, a ball 11
			// away with radius 5 gives (1 + 6) * 0.2 = 1.4 units of movement toward it.
			float magnitude = delta.magnitude - m_followRadius;
			delta.Normalize();

			float rateToUse = Mathf.Min(m_followRate * m_transitionAcceleration * Time.deltaTime, 0.75f);
			Vector3 posDelta = (delta + delta * magnitude) * 0.2f;

			//determine how much we should change our height by and apply it to our new pos
			float updatedHeight = targetBall.transform.position.y + m_followHeight;
			// Capped at 0.75, so at most 75% of the height gap is closed per frame.
			rateToUse = Mathf.Min(m_followHeightRate * m_transitionAcceleration * Time.deltaTime, 0.75f);
			posDelta.y += (updatedHeight - m_cameraTransform.position.y) * rateToUse;

			// Each frame the camera also steps one unit back along its view direction.
			Vector3 backTranslation = m_cameraTransform.forward * -1;
			m_cameraTransform.position = m_cameraTransform.position + backTranslation + posDelta;

			var newDirection = Quaternion.LookRotation(targetBall.transform.position - m_cameraTransform.position);
			m_cameraTransform.rotation = Quaternion.Slerp(m_cameraTransform.rotation, newDirection, Time.deltaTime * m_transitionAcceleration * m_lookAtRate * 1.0f);
		}
	}
}

/*
 * Rotates its object one full turn per second around its Z axis, scaled by frame time.
 */
using UnityEngine;

public class SpinningTransform : MonoBehaviour
{
	private const float DegreesPerSecond = -360f;

	private void Update()
	{
		float angle = DegreesPerSecond * Time.deltaTime;
		base.gameObject.transform.Rotate(Vector3.forward, angle);
	}
}

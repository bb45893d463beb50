using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Check hit test location for its alpha compared to certain threshold.
/// </summary>
/// <remarks>
/// Has to be used with AlphaRaycaster attached to parent canvas.
/// </remarks>
[AddComponentMenu("Event/Alpha Check")]
[ExecuteInEditMode]
public class AlphaCheck : MonoBehaviour
{
	[Tooltip("Below that value of alpha this component won't react to raycast.")]
	[Range(0, 1)]
	public float AlphaThreshold = 0.9f;
	[Tooltip("Include material tint color when checking alpha.")]
	public bool IncludeMaterialAlpha;

	private void OnEnable()
	{
		// Adds one AlphaRaycaster in selective mode to the first canvas found, and only when none
		// exists in the scene.
		if (!FindObjectOfType<AlphaRaycaster>())
		{
			Canvas canvas = FindObjectOfType<Canvas>();
			if (canvas)
			{
				canvas.gameObject.AddComponent<AlphaRaycaster>().SelectiveMode = true;
			}
		}
	}
}

/*
 * Writes the distance into the label, then shows or hides its object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DistanceToTargetView : MonoBehaviour
{
	[SerializeField] private Text _distanceValue;
	
	public void Show(bool show, int distance)
	{
		_distanceValue.text = distance.ToString();
		gameObject.SetActive(show);
	}
}

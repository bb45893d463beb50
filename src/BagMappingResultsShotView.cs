/*
 * Exposes four UI Text fields for a shot's number, distance, offline and shape.
 */
using UnityEngine;
using UnityEngine.UI;

public class BagMappingResultsShotView : MonoBehaviour
{
    public Text ShotNumber;
    public Text Distance;
    public Text Offline;
    public Text Shape;
}

/*
 * Holds the Text fields of one target row in a results table and colours the handicap text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SAFinalScreenTargetTableRow : MonoBehaviour
{
    public Text TargetNumber;
    public Text TargetDistance;
    public Text DistanceToPin;
    public Text LeftRight;
    public Text LongShort;
    public Text GreenAccuracy;
    public Text ShotDispersion;
    public Text DynamicHandicap;

    public void SetDynamicHandicap(string handicapString)
    {
        DynamicHandicap.text = handicapString;
        // Strings starting with "+" show red and all others black.
        DynamicHandicap.color = handicapString.StartsWith("+") ? Color.red : Color.black;
    }
}

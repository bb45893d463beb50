/*
 * Holds the text cells of one shot row and colors the handicap red when its string starts with
 * "+", black otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class SAPerformanceShotView : MonoBehaviour {
    public Text ShotNumber;
    public Text DistanceToPin;
    public Text LeftRight;
    public Text LongShort;
    public Text Hit;
    public Text Miss;
    public Text DynamicHandicap;

    public void SetDynamicHandicap(string handicapString) {
        DynamicHandicap.text = handicapString;
        DynamicHandicap.color = handicapString.StartsWith("+") ? Color.red : Color.black;
    }
}

/*
 * Holds the four text fields each performance shot row fills.
 */
using UnityEngine.UI;

public class PracticeGreensPerformanceShotItem : UnityEngine.MonoBehaviour
{
    public Text ShotNumber;
    public Text ClubName;
    public Text Distance;
    public Text HitMiss;
}

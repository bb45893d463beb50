/*
 * Exposes the shot-number and hand Text labels of one entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShotHistoryShotNumber : MonoBehaviour
{
    public Text ShotNumber;
    
    public Text Hand;
}

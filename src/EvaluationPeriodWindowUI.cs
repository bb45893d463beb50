/*
 * Groups the evaluation-period window's inspector-assigned root, texts and buttons for other code.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class EvaluationPeriodWindowUI : MonoBehaviour
{
    public GameObject Root;
    public Text Header;
    public Text WarningText;
    public Button RegisterDeviceButton;
    public Button BackgroundButton;
}

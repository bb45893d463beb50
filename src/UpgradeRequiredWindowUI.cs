/*
 * Holds inspector-assigned references for an upgrade-required window's root, texts and origin
 * transform.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UpgradeRequiredWindowUI : MonoBehaviour
{
    public GameObject       Root;
    public Text             Header;
    public Text             WarningText;
    public Transform        Origin;
}

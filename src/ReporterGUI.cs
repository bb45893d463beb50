using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
    private Reporter reporter;

    // Use this for initialization
    void Awake()
    {
        // Expects a Reporter on the same GameObject; without one, every OnGUI call throws.
        reporter = gameObject.GetComponent<Reporter>();
    }

    //Draw all visible GUI elements
    void OnGUI()
    {
        reporter.OnGUIDraw();
    }
}

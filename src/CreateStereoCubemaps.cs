using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Start and Update are empty, so the component adds no behaviour.
/// </summary>
public class CreateStereoCubemaps : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}

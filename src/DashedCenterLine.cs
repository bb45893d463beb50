/*
 * On Start, spawns whiteLineRange copies of the prefab as children in a row along world +Z from
 * this object's position, spaced distanceBetweenLines apart and keeping the prefab's rotation.
 */
using UnityEngine;

public class DashedCenterLine : MonoBehaviour
{
    [SerializeField] [Range(1, 400)] private int whiteLineRange = 345;
    [SerializeField] private GameObject whiteLinePrefab;
    [SerializeField] private float distanceBetweenLines = 1f;

    private Vector3 nextLinePosition;

    void Start()
    {
        BuildWhiteLine();
    }

    void BuildWhiteLine()
    {
        nextLinePosition = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
        for (int i = 0; i < whiteLineRange; i++)
        {
            Instantiate(whiteLinePrefab, nextLinePosition, whiteLinePrefab.transform.rotation, transform);
            // Example: 345 copies at 1 unit spacing cover z offsets 0 to 344.
            nextLinePosition.z += distanceBetweenLines;
        }
    }
}

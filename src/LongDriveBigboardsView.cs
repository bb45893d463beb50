/*
 * Loads the long-drive bigboards prefab from Resources, spawns it and returns its view; Start
 * moves it to the serialized position and DestroyView removes it.
 */
using UnityEngine;

public class LongDriveBigboardsView : MonoBehaviour
{
    private const string PrefabPath = "LongDrive/LongDriveChallengeBigboards";
    [SerializeField]
    private Vector3 _initPosition;

    public static LongDriveBigboardsView Create()
    {
        return Instantiate(Resources.Load<GameObject>(PrefabPath)).GetComponent<LongDriveBigboardsView>();
    }

    public void DestroyView()
    {
        Destroy(gameObject);
    }
    
    void Start()
    {
        transform.position = _initPosition;
    }
}

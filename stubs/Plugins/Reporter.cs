// Stand-in of Reporter from Unity Logs Viewer (store asset, not available here): an in-game log window that draws nothing.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public void OnGUIDraw()
    {
    }
}

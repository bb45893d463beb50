using UnityEngine;

/// <summary>
/// An empty behaviour that code outside any scene object runs its coroutines on.
/// </summary>
public class CoroutinesTool : MonoBehaviour
{
}

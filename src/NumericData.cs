using UnityEngine;

/// <summary>
/// Marks one figure of the challenge leaderboard menu; the menu shows or hides the figure's parent
/// object.
/// </summary>
public class NumericData : MonoBehaviour
{
}

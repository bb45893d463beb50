/*
 * Logs an error and pauses the Unity editor when a condition is false.
 */
using UnityEngine;

public class Utility
{
	public static void Assert(bool condition)
	{
		if (!condition)
		{
			Debug.LogError("Assert fail.");
			Debug.Break();
		}
	}
}

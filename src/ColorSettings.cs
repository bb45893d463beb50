/*
 * Asset listing the profile colors offered in the picker, plus a fixed color for the offline
 * state.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class ColorSettings : ScriptableObject
{
    public const int ColorsCount = 12;

    public List<Color> ProfileColors = new List<Color>();

    public static readonly Color OfflineColor = new Color(251f / 255, 139f / 255, 134f / 255);
}

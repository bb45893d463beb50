/*
 * Gives each username a colour from the ColorSettings profile palette and keeps a list of palette
 * colours not yet taken. Setting a user removes the nearest matching free colour. Removing a user
 * returns the palette entry to the free list. GetUserColor assigns the first free colour on first
 * request and reuses palette colours once none are left.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeUserColorSequence
{
    private readonly ColorSettings _colorSettings;
    private readonly Dictionary<string, Color> _userColorsMap = new Dictionary<string, Color>();
    private readonly List<Color> _availableColors = new List<Color>();

    public ChallengeUserColorSequence(ColorSettings colorSettings)
    {
        _colorSettings = colorSettings;
        _availableColors = new List<Color>(_colorSettings.ProfileColors);
    }

    public void SetUserWithColor(string username, Color color)
    {
        // Dictionary.Add throws ArgumentException if the username already has a colour, so each
        // user can be set only once until it is removed.
        _userColorsMap.Add(username, color);
        // NearEquals with tolerance 4 lets a colour close to a palette entry claim that entry; a
        // colour matching nothing removes nothing.
        int index = _availableColors.FindIndex(c => c.NearEquals(color, 4));
        if (index >= 0)
        {
            _availableColors.RemoveAt(index);
        }
    }

    public void RemoveUser(string username)
    {
        // The indexer throws KeyNotFoundException for a username that was never set.
        Color releasedColor = _userColorsMap[username];
        _userColorsMap.Remove(username);
        // Matches with NearEquals and the same tolerance as SetUserWithColor, so the palette entry
        // taken for a near colour is given back to the free list.
        int colorSettingsIndex = _colorSettings.ProfileColors.FindIndex(c => c.NearEquals(releasedColor, 4));
        if (colorSettingsIndex >= 0)
        {
            releasedColor = _colorSettings.ProfileColors[colorSettingsIndex];
            // Inserting at the palette index, clamped to the list length, keeps freed colours
            // roughly in palette order, so index 0 stays the earliest free palette colour.
            _availableColors.Insert(Mathf.Min(colorSettingsIndex, _availableColors.Count), releasedColor);
        }
    }

    public Color GetUserColor(string username)
    {
        if (_userColorsMap.ContainsKey(username))
        {
            return _userColorsMap[username];
        }
        else
        {
            Color color;
            if (_availableColors.Count > 0)
            {
                color = _availableColors[0];
                SetUserWithColor(username, color);
            }
            else 
            {
                // With no free colours, the palette wraps by mapped-user count: with 4 palette
                // colours and 6 users, (6 + 1) % 4 picks index 3.
                color = _colorSettings.ProfileColors[(_userColorsMap.Count + 1) % _colorSettings.ProfileColors.Count];
                SetUserWithColor(username, color);
            }
            return color;
        }
    }
}

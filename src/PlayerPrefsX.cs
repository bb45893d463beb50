using UnityEngine;

/// <summary>
/// Static Player Preferences helper that contains a bunch of extensions for types
/// </summary>
public class PlayerPrefsX
{
    /// <summary>
    /// Extension for bools for PlayerPrefs
    /// </summary>
    /// <param name="name">The name of the bool preference</param>
    /// <param name="booleanValue">The value</param>
    public static void SetBool(string name, bool booleanValue)
    {
        // Booleans are stored as ints: true as 1, false as 0.
        PlayerPrefs.SetInt(name, booleanValue ? 1 : 0);
    }

    /// <summary>
    /// Extension for the bool for PlayerPrefs. Assumes that the default value is false.
    /// </summary>
    /// <param name="name">The name of the bool value to get</param>
    /// <returns>The value of the dual-state preference to get</returns>
    public static bool GetBool(string name)
    {
        // Only a stored value of exactly 1 reads as true, so a missing key or any other int reads
        // as false.
        return (PlayerPrefs.GetInt(name) == 1);
    }

    /// <summary>
    /// Extension for the bool for PlayerPrefs with a given default value.
    /// </summary>
    /// <param name="name">The name of the bool preference</param>
    /// <param name="defaultValue">the default value to retrieve if the preference is not set.</param>
    public static bool GetBool(string name, bool defaultValue)
    {
        // The default is used only when the key is absent; a stored 0 still reads as false even if
        // the default is true.
        return PlayerPrefs.HasKey(name) ? GetBool(name) : defaultValue;
    }
}

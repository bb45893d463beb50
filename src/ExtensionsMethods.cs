/*
 * Small static extension helpers used across the game. They cover tolerant float and colour
 * comparison, picking the largest or smallest element of a sequence by a float key, copying part
 * of an array, and mapping a wind direction to an angle. They also attach or refresh a
 * LocalizedText component on UI text, read enum display names from DisplayNameAttribute, and
 * convert speeds to kilometres when UnitsConverter has KPH enabled. The helpers share no state
 * apart from the mile-to-kilometre factor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class ExtensionsMethods
{
    private static float MILES_TO_KILOMETERS = 1.609344f;
    
    /// <summary>
    /// The tolerance is 10^-decimalPlaces and the test is strict, so with the default 4 places,
    /// 1.00005 and 1.0 differ by 0.00005 &lt; 0.0001 and count as equal, while a difference of
    /// exactly 0.0001 does not.
    /// </summary>
    public static bool NearEquals(this float a, float b, int decimalPlaces = 4)
    {
        var accuracy = 1f / Mathf.Pow(10, decimalPlaces);
        return Math.Abs(a - b) < accuracy;
    }

    /// <summary>
    /// Each of the four channels must pass the same strict tolerance test as the float overload.
    /// </summary>
    public static bool NearEquals(this Color a, Color b, int decimalPlaces = 4)
    {
        var accuracy = 1f / Mathf.Pow(10, decimalPlaces);
        return Math.Abs(a.r - b.r) < accuracy && Math.Abs(a.g - b.g) < accuracy && Math.Abs(a.b - b.b) < accuracy && Math.Abs(a.a - b.a) < accuracy;
    }

    #region Linq
    /// <summary>
    /// A single pass keeps the first element whose key is strictly greater than every earlier key,
    /// so ties go to the earliest element. An empty sequence returns default(T).
    /// </summary>
    public static T MaxBy<T>(this IEnumerable<T> collection, Func<T, float> selector)
    {
        var maxValue = float.MinValue;
        T maxElement = default;

        foreach (var element in collection)
        {
            var value = selector(element);
            if (!(value > maxValue)) continue;

            maxValue = value;
            maxElement = element;
        }

        return maxElement;
    }

    /// <summary>
    /// This mirrors MaxBy: the first strictly smaller key wins, and an empty sequence yields
    /// default(T).
    /// </summary>
    public static T MinBy<T>(this IEnumerable<T> collection, Func<T, float> selector)
    {
        var minValue = float.MaxValue;
        T minElement = default;

        foreach (var element in collection)
        {
            var value = selector(element);
            if (!(value < minValue)) continue;

            minValue = value;
            minElement = element;
        }

        return minElement;
    }

    /// <summary>
    /// The result always has exactly length elements. Array.Copy throws if index + length runs past
    /// the end of data.
    /// </summary>
    public static T[] SubArray<T>(this T[] data, int index, int length)
    {
        T[] result = new T[length];
        Array.Copy(data, index, result, 0, length);
        return result;
    }
    #endregion

    /// <summary>
    /// Angles run counter-clockwise from east (EAST 0, NORTH 90, WEST 180, SOUTH 270). NONE and
    /// unknown values give the same 270 as SOUTH.
    /// </summary>
    public static int GetDegrees(this WeatherManager.WindDirection direction)
    {
        switch (direction)
        {
            case WeatherManager.WindDirection.NONE:
                return 270;
            case WeatherManager.WindDirection.RANDOM:
                // The integer Random.Range excludes its upper bound, so this picks one of the
                // eight compass angles from 0 to 315 in steps of 45.
                return 45 * UnityEngine.Random.Range(0, 8);
            case WeatherManager.WindDirection.NORTH:
                return 90;
            case WeatherManager.WindDirection.NORTH_EAST:
                return 45;
            case WeatherManager.WindDirection.EAST:
                return 0;
            case WeatherManager.WindDirection.SOUTH_EAST:
                return 315;
            case WeatherManager.WindDirection.SOUTH:
                return 270;
            case WeatherManager.WindDirection.SOUTH_WEST:
                return 225;
            case WeatherManager.WindDirection.WEST:
                return 180;
            case WeatherManager.WindDirection.NORTH_WEST:
                return 135;
            default:
                return 270;
        }
    }
    
    
    /// <summary>
    /// Any LocalizedText already on the object is reused, so repeated calls never stack components.
    /// </summary>
    public static void SetLocalizedText(this Text text, string locKey = null)
    {
       var locText = text.GetComponent<LocalizedText>();
       if (locText == null)
       {
           locText = text.gameObject.AddComponent<LocalizedText>();
       }
       locText.UpdateLocalization(locKey);
    }
    
    public static void SetLocalizedText(this LocalizedText locText, string locKey = null)
    {
        if (locText == null)
        {
            locText = locText.gameObject.AddComponent<LocalizedText>();
        }
        locText.UpdateLocalization(locKey);
    }
    
    /// <summary>
    /// The args are passed through to UpdateLocalizationFormat along with the key.
    /// </summary>
    public static void SetLocalizedTextFormat(this Text text, string locKey = null, params object[] args)
    {
        var locText = text.GetComponent<LocalizedText>();
        if (locText == null)
        {
            locText = text.gameObject.AddComponent<LocalizedText>();
        }
        locText.UpdateLocalizationFormat(locKey, args);
    }
    
    /// <summary>
    /// Text that never had a LocalizedText component is left untouched.
    /// </summary>
    public static void ResetLocalization(this Text text)
    {
        var locText = text.GetComponent<LocalizedText>();
        if (locText != null)
        {
            locText.ResetLocalization();
        }
    }

    
    public static bool IsEqualUpToSeconds(this DateTime date, DateTime other) {
        // The cast truncates toward zero, so any difference under one second in either direction
        // counts as equal. For example, 0.9 s gives 0, but 1.0 s gives 1.
        return (int)(date - other).TotalSeconds == 0;
    }

    public static string CheckNULL(this string val)
    {
        return val.Equals("NULL") ? string.Empty : val;
    }

    /// <summary>
    /// The display name is found by looking up the enum member named by ToString() and returning
    /// the Text of its DisplayNameAttribute. Members without the attribute, or values with no
    /// matching member name, fall back to ToString().
    /// </summary>
    public static string ToDisplayName(this Enum value)
    {
        MemberInfo[] memInfo = value.GetType().GetMember(value.ToString());
        if (memInfo != null && memInfo.Length > 0)
        {
            object[] attrs = memInfo[0].GetCustomAttributes(typeof(DisplayNameAttribute), false);
            if (attrs != null && attrs.Length > 0)
            {
                foreach (var attribute in attrs)
                {
                    if (attribute is DisplayNameAttribute)
                    {
                        return ((DisplayNameAttribute)attribute).Text;
                    }
                }
            }
        }
        return value.ToString();
    }
    
    /// <summary>
    /// Names come back in the order Enum.GetValues returns the values.
    /// </summary>
    public static List<string> GetDisplayNames<T>() where T : Enum
    {
        var values = Enum.GetValues(typeof(T));
        var list = new List<string>();
        foreach (T type in values)
        {
            list.Add(type.ToDisplayName());
        }
        return list;
    }
    
    /// <summary>
    /// With KPH enabled, 60 becomes 96.56064; otherwise the value is returned unchanged.
    /// </summary>
    public static float GetSpeed(this float value)
    {
        return UnitsConverter.Instance.IsKPHEnabled ? MILES_TO_KILOMETERS * value : value;
    }
    
    public static int GetSpeed(this int value)
    {
        // With KPH enabled, 60 becomes RoundToInt(96.56064) = 97.
        return UnitsConverter.Instance.IsKPHEnabled ? Mathf.RoundToInt(MILES_TO_KILOMETERS * value) : value;
    }
    
    public static string ShowURL(this string value)
    {
        // Outside the editor and debug builds, the literal "Hide" is returned in place of the
        // string.
        return (Debug.isDebugBuild || UnityEngine.Application.isEditor) ? value : "Hide";
    }
}

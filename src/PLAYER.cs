/*
 * Holds one player's identity and settings, fixed in the constructor, plus a club selection that
 * can change later through SetClub. Equality and hashing use only Index, IsLHanded and Name, so
 * two instances with those values match even when other fields differ.
 */
using Data;
using Newtonsoft.Json;
using System;
using UnityEngine;
    
public class PLAYER {
    /// <summary>
    /// Jesli niezainicjalizowany to przypisz UndefinedClubInfo
    /// </summary>
    [NonSerialized]
    [JsonIgnore]
    public ClubInfo SelectedClub = default;

    public int Index {
        get;
    }
    public string Name {
        get;
    }

    public string ShortName
    {
        get;
    }

    public bool IsLHanded { 
        get; 
    }

    public string EventEmail { 
        get;
    }

    public Color PlayerColor { 
        get; 
    }

    public bool IsGuest {
        get;
    }
    public User PlayerUser {
        get;
    }
    
    /// <summary>
    /// When no colour is passed, PlayerColor is new Color(), which has all four components at zero.
    /// </summary>
    public PLAYER(int playerIdx, string playerName, string shortName, bool isLeftHanded, bool isGuest, User playerUser = null, Color playerColor = new Color(), string eventEmail = null) {
        Index = playerIdx;
        Name = playerName;
        ShortName = shortName;
        IsLHanded = isLeftHanded;
        EventEmail = eventEmail;
        PlayerColor = playerColor;
        IsGuest = isGuest;
        PlayerUser = playerUser;
        SelectedClub = Club.UndefinedClubInfo;
    }

    public static bool operator ==(PLAYER first, PLAYER second) 
    {
        // This also makes two nulls equal, while exactly one null is unequal.
        if (ReferenceEquals(first, second)) return true;
        if (ReferenceEquals(first, null) || ReferenceEquals(second, null)) return false;
        return first.Index == second.Index && first.IsLHanded == second.IsLHanded && first.Name == second.Name;
    }

    public static bool operator !=(PLAYER first, PLAYER second)
    {
        return !(first == second);
    }

    public override int GetHashCode() 
    {
        // This XORs the same three fields that == compares, so equal players hash alike; a null
        // Name throws here.
        return Index.GetHashCode() ^ Name.GetHashCode() ^ IsLHanded.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        // A non-PLAYER object becomes null and so compares unequal.
        return this == (obj as PLAYER);
    }

    public void SetClub(ClubInfo club) 
    {
        SelectedClub = club;
    }
}

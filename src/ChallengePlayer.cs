/*
 * Serializable record of one challenge participant: names, colour, linked user, handedness.
 */
using System;
using Data;
using UnityEngine;

[Serializable()]
public class ChallengePlayer
{
    public string PlayerName;
    public string ShortName;
    public Color PlayerColor;
    public User PlayerUser;
    public bool IsLefty;
}

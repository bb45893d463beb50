/*
 * Summary of one activity session for history. The id is fixed at construction, and the type and
 * start and end times are set afterwards. Shots go into a public list, and club names are
 * collected in a set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static GameTypeModel;

public class HistoryActivityData
{
    /// <summary>
    /// A HashSet stores each club name once, however often AddClub is called. ClubsUsed copies it
    /// into a new array on every read.
    /// </summary>
    readonly HashSet<string> clubsUsed = new HashSet<string>();

    public int MainActivityId { get; private set; }
    public GAME_RULES_TYPE ActivityType { get; private set; }

    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }
    public List<TFlightData> ShotsData;

    public string[] ClubsUsed => clubsUsed.ToArray();

    /// <summary>
    /// Rounds to whole seconds, so 90.6 s gives 91. The result is negative if EndTime is before
    /// StartTime.
    /// </summary>
    public int DurationInSeconds => Mathf.RoundToInt((float)(EndTime - StartTime).TotalSeconds);

    public HistoryActivityData(int mainActivityId)
    {
        MainActivityId = mainActivityId;
    }

    public void SetTime(DateTime startTime, DateTime endTime)
    {
        StartTime = startTime;
        EndTime = endTime;
    }

    public void SetActivityType(GAME_RULES_TYPE activityType)
    {
        ActivityType = activityType;
    }

    public void AddClub(string name)
    {
        clubsUsed.Add(name);
    }

    public override string ToString()
    {
        // Aggregate throws on an empty sequence, so with no clubs an empty string is used;
        // otherwise the names are joined with ", ".
        return $"Activity {{ ID: {MainActivityId}, Start: {StartTime}, End: {EndTime}, Clubs: {(clubsUsed.Count == 0 ? "" : clubsUsed.Aggregate((s1, s2) => s1 + ", " + s2))} }}";
    }
}

/*
 * Holds one challenge event's record: pin distance, start time as text, scoring mode, event name,
 * and per-key player entries that each pair a PLAYER with a float list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using VacuumShaders.PrefabDistributionSystem;
using MelriTix;

public class ChallengeHistoryEventData
{
	public float DistanceToPin;
	public string ChallengeStartTime;
	public ChallengeScoringModes ScoringMode;
	public string EventName;
	public Dictionary<string, Tuple<PLAYER, List<float>>> PlayersData;

	public ChallengeHistoryEventData()
	{
		// Starts empty so callers can add players without a null check.
		PlayersData = new Dictionary<string, Tuple<PLAYER, List<float>>>();
	}
}

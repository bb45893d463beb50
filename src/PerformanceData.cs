/*
 * Holds one performance row: game and field type, distance range, shots, and hit, miss and
 * accuracy totals. ToString leaves the shot count empty when Shots is null.
 */
using System.Collections.Generic;

public struct PerformanceData
{

	public PracticeAreaGameType GameType;
	public PracticeAreaFieldType FieldType;

	public float MinDistance;
	public float MaxDistance;

	public List<Data.Shot> Shots;

	public int Hits;
	public int Misses;
	public float Accuracy;

	public override string ToString()
	{
		return string.Format("TARGET:{0}, MIN DISTANCE:{1}, MAX DISTANCE:{2}, SHOTS:{3}, HITS:{4}, MISSES:{5}, ACCURACY:{6}", 
			FieldType, MinDistance, MaxDistance, Shots?.Count, Hits, Misses, Accuracy);
	}
}

/// <summary>
/// One row of a challenge's all-time top scores: the score, the date it was played (a text
/// DateTime.Parse accepts) and the pin distance, 0 where the challenge has no pin.
/// </summary>
public class ChallengeTopScore
{
    public float Score { get; set; }

    public string Date { get; set; }

    public int DistanceToPin { get; set; }
}

/*
 * Groups the current, original, replay and earlier balls of a shot, plus a landed flag.
 */
using System.Collections.Generic;

public class BallModel  
{
    public IList<CBall> PreviousBalls;

    public CBall CurrentBall { get; set; }

    public CBall OriginalBall { get; set; }

    public CBall ReplayBall { get; set; }

    public bool BallHasLanded { get; set; }

    public BallModel()
    {
        PreviousBalls = new List<CBall>();
    }
}

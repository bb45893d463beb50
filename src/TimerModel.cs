/// <summary>
/// Holds the kitchen timers for the watch-ball, winner, next-up and follow-wait phases. The
/// constructor gives each timer its duration, and TimeWatchBall is left at 0.
/// </summary>
public class TimerModel
{
    public CKitchenTimer KtWatchWinnerScreen { get; set; }
    public CKitchenTimer KtWatchBall { get; set; }
    public CKitchenTimer KtWatchNextUp { get; set; }
    public CKitchenTimer KtWaitBeforeFollowing { get; set; }
    public float TimeWatchBall { get; set; }

    public TimerModel()
    {
        KtWatchBall = new CKitchenTimer(2.0f);
        KtWatchWinnerScreen = new CKitchenTimer(2.0f);
        KtWatchNextUp = new CKitchenTimer(2f);
        KtWaitBeforeFollowing = new CKitchenTimer(0.9f);
    }
}

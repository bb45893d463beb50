using UnityEngine;

/// <summary>
/// Counts frame time up to a wait value. It stays in START until the wait is used up, then in DONE
/// until Reset. isDone is true from the frame the timer runs out until DoOnce, so a caller can act
/// once on the end.
/// </summary>
public class CKitchenTimer
{
    public enum COUNTER_STATE
    {
        START,
        DONE
    }

    private float _timeToWait;
    private float _elapsedTime;

    public COUNTER_STATE CurrentState { get; private set; }

    public bool isDone { get; private set; }

    public CKitchenTimer(float timeToWait)
    {
        _timeToWait = timeToWait;
        Reset();
    }

    /// <summary>
    /// Changes the wait of the running count too; time already counted is kept.
    /// </summary>
    public void OverideTimerToWaitValue(float timeToWait)
    {
        _timeToWait = timeToWait;
    }

    public void Reset()
    {
        _elapsedTime = 0f;
        CurrentState = COUNTER_STATE.START;
        isDone = false;
    }

    /// <summary>
    /// Adds this frame's time; does nothing once the timer is done.
    /// </summary>
    public void UpdateDeltaTime()
    {
        if (CurrentState == COUNTER_STATE.DONE)
        {
            return;
        }

        _elapsedTime += Time.deltaTime;
        if (_elapsedTime >= _timeToWait)
        {
            CurrentState = COUNTER_STATE.DONE;
            isDone = true;
        }
    }

    /// <summary>
    /// Marks the end as handled; the state stays DONE.
    /// </summary>
    public void DoOnce()
    {
        isDone = false;
    }
}

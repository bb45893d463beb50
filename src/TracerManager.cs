using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tracers (flight lines) of the balls hit this session, oldest first. Only the latest few
/// are shown, as many as the tracer setting allows; the ball in the air always counts among them.
/// </summary>
public class TracerManager : MonoBehaviour
{
    public enum TRACER_AMOUNT
    {
        NONE,
        ONE,
        FIVE,
        FIFTY
    }

    private readonly List<CBall> _tracers = new List<CBall>();
    private CSimulationManager _simulationManager;
    private TRACER_AMOUNT _tracerAmount = TRACER_AMOUNT.ONE;

    public int TracersAmount
    {
        get
        {
            switch (_tracerAmount)
            {
                case TRACER_AMOUNT.ONE:
                    return 1;
                case TRACER_AMOUNT.FIVE:
                    return 5;
                case TRACER_AMOUNT.FIFTY:
                    return 50;
                default:
                    return 0;
            }
        }
    }

    public void Init(CGameManager cGameManager, CSimulationManager simulationManager, GameModel gameModel, GameUIHolder gameUiHolder)
    {
        _simulationManager = simulationManager;
    }

    public void ChangeTracerDisplay(TRACER_AMOUNT tracerAmount)
    {
        _tracerAmount = tracerAmount;
        UpdateVisibility();
    }

    /// <summary>
    /// Drops the tracers of the latest count balls.
    /// </summary>
    public void DestroyLastAmount(int count)
    {
        for (int i = 0; i < count && _tracers.Count > 0; i++)
        {
            var ball = _tracers[_tracers.Count - 1];
            if (ball != null)
            {
                ball.ShowTracer(false);
            }
            _tracers.RemoveAt(_tracers.Count - 1);
        }
    }

    public void DeleteAllTracers()
    {
        DestroyLastAmount(_tracers.Count);
    }

    /// <summary>
    /// Keeps the window [min, max] of shown shot indices while it still fits count shots and the
    /// tracer amount; otherwise moves it to the latest shots.
    /// </summary>
    public void CalulateMinMaxDisplayedTracers(int tracersAmount, int count, ref int minIndex, ref int maxIndex)
    {
        int size = Mathf.Min(tracersAmount, count);
        bool isValid = minIndex >= 0 && maxIndex < count && maxIndex - minIndex + 1 == size;
        if (!isValid)
        {
            maxIndex = count - 1;
            minIndex = Mathf.Max(0, count - tracersAmount);
        }
    }

    private void Update()
    {
        var ball = _simulationManager.CurrentBall;
        if (ball != null && _simulationManager.ballLaunched && !_tracers.Contains(ball))
        {
            _tracers.Add(ball);
        }
        UpdateVisibility();
    }

    private void UpdateVisibility()
    {
        _tracers.RemoveAll(ball => ball == null);
        for (int i = 0; i < _tracers.Count; i++)
        {
            bool isShown = i >= _tracers.Count - TracersAmount;
            if (_tracers[i].IsTracerShown != isShown)
            {
                _tracers[i].ShowTracer(isShown);
            }
        }
    }
}

/*
 * Tracks whose turn it is and which round is being played, across up to six players and a set
 * number of rounds. Init must run before NextTurn. NextTurn moves player or round forward by the
 * order type, and sets Complete once both are used up.
 */
using UnityEngine;

public class ChallengesTurnModel
{
    public TurnOrderTypes OrderType { get; private set; }
    public int PlayersCount { get; private set; }
    public int RoundsCount { get; private set; }
    public int CurrentPlayer { get; private set; }
    public int PrevPlayer { get; private set; }
    public int CurrentRound { get; private set; }
    public bool Complete { get; private set; }

    public void Init(TurnOrderTypes turnOrderType, int playersCount, int roundsCount)
    {
        OrderType = turnOrderType ;
        // The player count is limited to 0–6.
        PlayersCount = Mathf.Clamp(playersCount, 0, 6);
        RoundsCount = roundsCount;
        Reset();
        if(playersCount == 0)
        {
            Complete = true;
        }
    }

    public void NextTurn()
    {
        switch (OrderType)
        {
            case TurnOrderTypes.Alternate:
                AlternateTurn();
                break;
            case TurnOrderTypes.Consecutive:
                ConsecutiveTurn();
                break;
        }
    }

    public void AddNewPlayer()
    {
        ++PlayersCount;
        CurrentRound = 1;
        // The added player becomes the current player at round 1.
        CurrentPlayer = PlayersCount;
        Complete = false;
    }

    public void Reset()
    {
        CurrentPlayer = 1;
        PrevPlayer = CurrentPlayer;
        CurrentRound = 1;
        Complete = false;
    }

    private void AlternateTurn()
    {
        // In alternate order, every player takes a turn before the round advances. With 2 players
        // and 3 rounds: (1,1) → (2,1) → (1,2) and so on.
        if (CurrentPlayer + 1 > PlayersCount)
        {
            ++CurrentRound;

            if (CurrentRound > RoundsCount)
            {
                // After the last turn, the round stays at RoundsCount instead of going past it.
                CurrentRound = RoundsCount;
                Complete = true;
            }

            PrevPlayer = CurrentPlayer;
            CurrentPlayer = 1;

        }
        else
        {
            PrevPlayer = CurrentPlayer;

            ++CurrentPlayer;
        }
    }

    private void ConsecutiveTurn()
    {
        // In consecutive order, one player plays all rounds before the next player starts at round
        // 1.
        if (CurrentRound + 1 > RoundsCount)
        {
            ++CurrentPlayer;

            if (CurrentPlayer > PlayersCount)
            {
                CurrentPlayer = PlayersCount;
                Complete = true;
            }

            CurrentRound = 1;

        }
        else
        {
            PrevPlayer = CurrentPlayer;

            ++CurrentRound;
        }
    }
}

/*
 * Holds the players and the flow flags of a game session. Reset returns everything to the
 * constructor's state, with every flag false.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameModel
{
    public const int TopThree = 3;

    public GAME_TYPE GamePlayersType;
    public List<PLAYER> Players { get; set; }
    public bool IsReplay { get; set; }
    public bool IsReplayAvailable { get; set; }
    public bool IsGameOver { get; set; }
    public bool IsShutDown { get; set; }
    public bool IsNewGameRequested { get; set; }
    /// <summary>
    /// These flags are virtual, so a subclass can override them.
    /// </summary>
    public virtual bool IsNewGame { get; set; }
    public virtual bool IsPlayAgain { get; set; }
    public virtual bool IsNewPlayerAdded { get; set; }
    public bool IsReadyForGameStart { get; set; }

    public GameModel()
    {
        GamePlayersType = GAME_TYPE.SINGLE_PLAYER;

        Players = new List<PLAYER>();

        IsShutDown = false;
    }

    /// <summary>
    /// Appends a new PLAYER without checking for an existing id, so the same player can be added
    /// twice.
    /// </summary>
    public void AddPlayerToGame(int playerId, string username, string shortName, bool isLefty, bool isGuest, Data.User playerUser = null, Color playerColor = default(Color), string eventEmail = null)
    {
        PLAYER player = new PLAYER(playerId, username, shortName, isLefty, isGuest, playerUser, playerColor, eventEmail); 
        Players.Add(player);
    }

    public void Reset()
    {
        GamePlayersType = GAME_TYPE.SINGLE_PLAYER;
        // Reset assigns a new list instead of clearing the old one, so code still holding the old
        // list keeps the old players.
        Players = new List<PLAYER>();
        IsShutDown = false;

        IsGameOver = false;
        IsReplay = false;
        IsReplayAvailable = false;
        IsGameOver = false;
        IsShutDown = false;
        IsNewGameRequested = false;
        IsNewGame = false;
        IsPlayAgain = false;
        IsNewPlayerAdded = false;
        IsReadyForGameStart = false;
    }
}

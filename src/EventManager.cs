using System;
using UnityEngine;

/// <summary>
/// The game's events. They are plain delegates rather than events, since Player raises
/// OnPlayerSpeedUp and OnPlayerDead itself.
/// </summary>
public static class EventManager
{
    public static Action OnInitialize;
    public static Action OnStartGame;
    public static Action OnFinishGame;
    public static Action OnGameOver;
    public static Action<Player> OnPlayerSpeedUp;
    public static Action<Player> OnPlayerDead;
    public static Action<Vector3, UInt64> OnMainPlayerCloseOf;
}

/// <summary>
/// GameManager sets Waiting on Initialize, Playing on StartGame, and ShowScore when the steered
/// player dies.
/// </summary>
public enum GamePhase
{
    Waiting,
    Playing,
    ShowScore
}

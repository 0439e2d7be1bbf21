/// <summary>
/// Tuning values and the forcing switches used while testing the game.
/// </summary>
public static class Constants
{
    public static float incremental_maxspeedForceBase = 10;
    public static float incremental_maxspeedForceAdd = 0.01f;

    /// <summary>
    /// 0 plays at normal speed; Player maps 1, 2 and 3 to other multipliers.
    /// </summary>
    public static int force_selectSpeed = 0;
    public static bool force_alwaysFirst = false;
    public static bool force_invinsible = false;
}

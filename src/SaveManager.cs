using System;
using UnityEngine;

/// <summary>
/// The saved game, kept in PlayerPrefs: the money, which starts at 0, and each upgrade's level, which
/// starts at 1.
/// </summary>
public static class SaveManager
{
    public static UInt64 GetMoney()
    {
        return UInt64.Parse(PlayerPrefs.GetString("money", "0"));
    }

    public static void SubMoney(UInt64 _money)
    {
        PlayerPrefs.SetString("money", (GetMoney() - _money).ToString());
    }

    public static Int32 GetIncrementalLevel(Int32 _id)
    {
        return PlayerPrefs.GetInt("incremental" + _id, 1);
    }

    public static void AddIncrementalLevel(Int32 _id)
    {
        PlayerPrefs.SetInt("incremental" + _id, GetIncrementalLevel(_id) + 1);
    }
}

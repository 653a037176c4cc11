// Stand-in for Steam's achievement calls (Steamworks' SetAchievement): records each unlocked achievement name and prints "[steam] achievement NAME".
using System.Collections.Generic;
using UnityEngine;

public static class SteamStandIn
{
    public static readonly HashSet<string> unlocked = new HashSet<string>();

    public static void SetAchievement(string name)
    {
        unlocked.Add(name);
        Debug.Log("[steam] achievement " + name);
    }
}

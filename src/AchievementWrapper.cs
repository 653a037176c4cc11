using UnityEngine;

/// <summary>
/// Complete hands the achievement on to the one SteamWrapper.
/// </summary>
public class AchievementWrapper{
    // ACHIEVEMENTS

    public enum AType /*ACHIEVEMENT_TYPE*/ {
        BOSS_1_DEAD,
        BOSS_2_DEAD,
        BOSS_3_DEAD,
        BOSS_4_DEAD,
        BOSS_5_DEAD,
        BOSS_6_DEAD,
        BOSS_7_DEAD,
        BOSS_8_DEAD,
        DEATH_ENDING,
        HAPPY_ENDING
    }
    private static readonly SteamWrapper steam = new SteamWrapper();

    void Start(){}

    void Update()
    {
        
    }

    public static void Complete(AType aType) {
        steam.UnlockAchievement(aType);
    }
}

/*
 * Maps game achievement types to achievement id strings and passes unlocks for mapped types to
 * SteamStandIn.SetAchievement; unmapped types are ignored. The constructor also seeds a table of
 * four integer stats at zero.
 */
using System.Collections.Generic;
public class SteamWrapper
{
	/// <summary>
	/// Stat values keyed by stat name, filled by the constructor.
	/// </summary>
	private Dictionary<string, int> INT_STAT_VALUES;
	private float tLastStatUpdate = 0.0f;
	private const float STAT_UPDATE_INTERVAL = 60.0f;
	private static readonly Dictionary<AchievementWrapper.AType, string> UNLOCKABLE_STEAM_ACHIEVEMENTS = new Dictionary<AchievementWrapper.AType, string>()
	{
		{
			AchievementWrapper.AType.BOSS_1_DEAD,
			"achievement_boss_1_dead"
		},
		{
			AchievementWrapper.AType.BOSS_2_DEAD,
			"achievement_boss_2_dead"
		},
		{
			AchievementWrapper.AType.BOSS_3_DEAD,
			"achievement_boss_3_dead"
		},
		{
			AchievementWrapper.AType.BOSS_4_DEAD,
			"achievement_boss_4_dead"
		},
		{
			AchievementWrapper.AType.BOSS_5_DEAD,
			"achievement_boss_5_dead"
		},
		{
			AchievementWrapper.AType.BOSS_6_DEAD,
			"achievement_boss_6_dead"
		},
		{
			AchievementWrapper.AType.BOSS_7_DEAD,
			"achievement_boss_7_dead"
		},
		{
			AchievementWrapper.AType.BOSS_8_DEAD,
			"achievement_boss_8_dead"
		},
		{
			AchievementWrapper.AType.DEATH_ENDING,
			"achievement_death_ending"
		},
		{
			AchievementWrapper.AType.HAPPY_ENDING,
			"achievement_happy_ending"
		}
	};
	public SteamWrapper()
	{
		INT_STAT_VALUES = new Dictionary<string, int>
		{
			{ "stat_systems", 0 },
			{ "stat_bosses_destroyed", 0 },
			{ "stat_candy", 0 },
			{ "stat_meteors_crushed", 0 }
		};
	}
	/// <summary>
	/// ContainsKey guards the lookup, so an unmapped type does nothing instead of throwing. Calling
	/// again for the same type passes the same id again.
	/// </summary>
	public void UnlockAchievement(AchievementWrapper.AType unlockedAchievement)
	{
		if (UNLOCKABLE_STEAM_ACHIEVEMENTS.ContainsKey(unlockedAchievement))
		{
			SteamStandIn.SetAchievement(UNLOCKABLE_STEAM_ACHIEVEMENTS[unlockedAchievement]);
		}
	}
}

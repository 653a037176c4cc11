using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        [Fact]
        public void EachAchievementIsHandedOnToSteamUnderItsSteamName()
        {
            var printed = new List<string>();
            Action<string> log = printed.Add;
            Debug.logged += log;
            try
            {
                foreach (AchievementWrapper.AType a in Enum.GetValues(typeof(AchievementWrapper.AType)))
                    AchievementWrapper.Complete(a);
            }
            finally { Debug.logged -= log; }

            foreach (var name in new[] { "boss_1_dead", "boss_2_dead", "boss_3_dead", "boss_4_dead", "boss_5_dead",
                "boss_6_dead", "boss_7_dead", "boss_8_dead", "death_ending", "happy_ending" })
            {
                Assert.Contains("[steam] achievement achievement_" + name, printed);
                Assert.Contains("achievement_" + name, SteamStandIn.unlocked);
            }
        }

        // The final boss's death and the ending taken after it report their achievements; with
        // few allies known fully, ramming the king is the only ending.
        [Fact]
        public void TheFinalBossAndTheRammingEndingCompleteTheirAchievements()
        {
            MasterLevelManager m = LevelsGroundBaseTests.Start(7, Session.DIFFICULTY_MODE.NORMAL);
            LevelsGroundBaseTests.Invulnerable(m);
            GenericLevelManager level = m.activeLevel;
            level.wavesLeft = 0;
            level.majorSpawnDelay = 1;
            LevelsGroundBaseTests.FightWaves(m, 30);
            LevelsGroundBaseTests.WaitForBoss(m);
            string log = LevelsGroundBaseTests.Run("wait 5");
            level.spawnedBossReference.GetComponent<Damageable>().TakeDamage(100);
            log = LevelsGroundBaseTests.Run("wait 3", "show");
            Assert.Contains("achievement_boss_8_dead", SteamStandIn.unlocked);
            Assert.Contains("text Canvas/BonusTooltip(Clone)/Text: Ram the king", log);
            Assert.Single(EngineLoop.Objects(), o => o.name == "LevelAward(Clone)" && o.activeInHierarchy);

            log = LevelsGroundBaseTests.Take(m, 0, 0);
            Assert.Contains("[steam] achievement achievement_death_ending", log);
            log += LevelsGroundBaseTests.Watch(30);
            Assert.Contains("Goodbye, friends.", log);
            Assert.Contains("text Canvas/GameCompleteMenu/Result: Mission complete: destruction", log);
            Assert.True(level.spawnedBossReference == null);
        }
    }
}

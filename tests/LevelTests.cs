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
    }
}

/*
 * Xunit tests that drive the game through the LevelsGroundBaseTests helpers and TestGame. Commands
 * such as "wait" and "show" advance game time and return the text the game logged, damage is
 * applied directly, and live objects are looked up through EngineLoop.Objects(). The first test
 * collects every logged line while completing each AchievementWrapper.AType value. The others
 * start a battle and assert on screens, session state and pooled objects. The tests share global
 * state (SteamStandIn.unlocked, the session, the active manager, Unity's random state), so each
 * one sets up what it reads, for example by reseeding the generator before spawning carriers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        [Fact]
        public void EachAchievementIsHandedOnToSteamUnderItsSteamName()
        {
            // The handler collects each string raised through Debug.logged while the achievements
            // are completed.
            var printed = new List<string>();
            Action<string> log = printed.Add;
            Debug.logged += log;
            // The handler is removed in finally, so a Complete call that throws still leaves no
            // collector attached to later tests.
            try
            {
                // Enum.GetValues yields every declared AType, so a new member is completed here
                // too; the name list below still checks only the ten expected achievements.
                foreach (AchievementWrapper.AType a in Enum.GetValues(typeof(AchievementWrapper.AType)))
                    AchievementWrapper.Complete(a);
            }
            finally { Debug.logged -= log; }

            // Each name is checked twice: the log line shows the call was reported, and
            // SteamStandIn.unlocked shows the unlock was kept.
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
            // The first kill is needed before the boss appears, so the level starts with no waves
            // left and a one-second major delay; WaitForBoss then fails the test if the boss is
            // not there within ten seconds.
            MasterLevelManager m = LevelsGroundBaseTests.Start(7, Session.DIFFICULTY_MODE.NORMAL);
            LevelsGroundBaseTests.Invulnerable(m);
            GenericLevelManager level = m.activeLevel;
            level.wavesLeft = 0;
            level.majorSpawnDelay = 1;
            LevelsGroundBaseTests.FightWaves(m, 30);
            LevelsGroundBaseTests.WaitForBoss(m);
            string log = LevelsGroundBaseTests.Run("wait 5");
            // 100 damage in one call; three seconds later the achievement, the single ending
            // tooltip and the award are read.
            level.spawnedBossReference.GetComponent<Damageable>().TakeDamage(100);
            log = LevelsGroundBaseTests.Run("wait 3", "show");
            Assert.Contains("achievement_boss_8_dead", SteamStandIn.unlocked);
            Assert.Contains("text Canvas/BonusTooltip(Clone)/Text: Ram the king", log);
            // Assert.Single fails on zero and on two or more, so this checks that exactly one
            // award clone is active.
            Assert.Single(EngineLoop.Objects(), o => o.name == "LevelAward(Clone)" && o.activeInHierarchy);

            // Take flies to (0,0) and presses Pickup; the death-ending achievement must already be
            // in that short log, before Watch adds thirty seconds of screens.
            log = LevelsGroundBaseTests.Take(m, 0, 0);
            Assert.Contains("[steam] achievement achievement_death_ending", log);
            log += LevelsGroundBaseTests.Watch(30);
            Assert.Contains("Goodbye, friends.", log);
            Assert.Contains("text Canvas/GameCompleteMenu/Result: Mission complete: destruction", log);
            Assert.True(level.spawnedBossReference == null);
        }

        // The third ship's special heals the team by one: the ship, first in its team, once.
        [Fact]
        public void TheThirdShipsSpecialHealsTheShipOnce()
        {
            // The short wait lets the battle run its first frames before the ship is touched.
            MasterLevelManager m = TestGame.Battle(0, Session.DIFFICULTY_MODE.NORMAL, ShipDescriptor.SHIP_TYPE.SHIP_THREE);
            LevelsGroundBaseTests.Run("wait 0.1");
            Damageable ship = m.playerShips[0].GetComponent<Damageable>();
            // hp is read after the 3 damage, so the assertion compares against the damaged value
            // and leaves room for the heal to show.
            ship.TakeDamage(3);
            float hp = ship.getHp();
            // The heal must be exactly +1, so a second application within the final 0.1 s would
            // fail the test.
            LevelsGroundBaseTests.Run("wait 1", "press Special", "wait 0.1");
            Assert.Equal(hp + 1, ship.getHp());
        }

        /// <summary>
        /// Matches the exact name, so clones need their "(Clone)" suffix, and pooled objects that
        /// are inactive are not counted.
        /// </summary>
        static int Active(string name) { return EngineLoop.Objects().Count(o => o.name == name && o.activeInHierarchy); }

        // Enemies taken again from the pool start afresh: a rhino fires only once halted, a carrier
        // comes back with its broadsides off, and two carriers both fly in; an explosive ship
        // that the shaking view loses and finds again leaves one dispenser.
        [Fact]
        public void PooledEnemiesStartAfreshAndCarriersFlyInFromBothSides()
        {
            MasterLevelManager m = LevelsGroundBaseTests.Start(6, Session.DIFFICULTY_MODE.NORMAL);
            LevelsGroundBaseTests.Invulnerable(m);
            // With the level disabled, the only enemies are the ones this test spawns.
            m.activeLevel.enabled = false;

            m.SpawnRhinos(1);
            // Keeping this reference lets the later SpawnRhinos call be checked for handing back
            // the very same object.
            GameObject rhino = EngineLoop.Objects().First(o => o.name == "Rhino(Clone)" && o.activeInHierarchy);
            LevelsGroundBaseTests.Run("wait 6");
            Assert.True(Active("EnemyBullet(Clone)") > 0);
            rhino.GetComponent<Damageable>().TakeDamage(100);
            LevelsGroundBaseTests.Run("wait 6");
            // Six seconds after the kill no enemy bullet may still be active, so the reuse check
            // below starts from zero bullets.
            Assert.Equal(0, Active("EnemyBullet(Clone)"));
            m.SpawnRhinos(1);
            Assert.True(rhino.activeInHierarchy);
            LevelsGroundBaseTests.Run("wait 2");
            // Two seconds after reuse the rhino must still be beyond x 233.4 and no bullet may be
            // active.
            Assert.True(rhino.transform.position.x > 233.4f);
            Assert.Equal(0, Active("EnemyBullet(Clone)"));
            rhino.GetComponent<Damageable>().TakeDamage(100);

            // The loop finds the first seed whose first two draws are 2 from Range(1, 3) and 0
            // from Range(0, 2); the integer upper bounds are exclusive, so each draw has two
            // outcomes.
            int seed = 0;
            for (; ; seed++)
            {
                UnityEngine.Random.InitState(seed);
                if (UnityEngine.Random.Range(1, 3) == 2 && UnityEngine.Random.Range(0, 2) == 0) break;
            }
            // The seed is set again because the search used up the draws; this restarts the
            // sequence so that SpawnCarriers begins from those same two values.
            UnityEngine.Random.InitState(seed);
            m.SpawnCarriers();
            // One "show" after five seconds must list exactly two carrier lines.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(LevelsGroundBaseTests.Run("wait 5", "show"), "enemy Carrier").Count);
            CarrierEnemy carrier = EngineLoop.Objects().First(o => o.name == "Carrier(Clone)" && o.activeInHierarchy).GetComponent<CarrierEnemy>();
            // The test waits up to eight seconds for any broadsider to switch on before moving the
            // carrier.
            Assert.True(LevelsGroundBaseTests.Until(() => carrier.broadSiders.Any(b => b.activeSelf), 8));
            // It flies off the screen in the middle of its volley.
            carrier.transform.position = new Vector3(-500, carrier.transform.position.y);
            LevelsGroundBaseTests.Run("wait 0.1");
            // At x -500 the carrier is deactivated within 0.1 s, which returns it to the pool.
            Assert.False(carrier.gameObject.activeInHierarchy);
            m.SpawnCarriers();
            Assert.True(carrier.gameObject.activeInHierarchy);
            // The next SpawnCarriers call reactivates this same object, and none of its
            // broadsiders may still be on from before.
            Assert.DoesNotContain(carrier.broadSiders, b => b.activeSelf);

            m.SpawnStraightMovingShip(m.explosiveShipPrefab, 410, 0, 120, Quaternion.Euler(0, 0, 90));
            GameObject ship = EngineLoop.Objects().Last(o => o.name == "ExplosiveShip(Clone)" && o.activeInHierarchy);
            SpriteRenderer sr = ship.GetComponent<SpriteRenderer>();
            // The sprite must become visible within three seconds before the camera is moved.
            Assert.True(LevelsGroundBaseTests.Until(() => sr.isVisible, 3));
            Vector3 rest = Camera.main.transform.position;
            // Moving the camera's original position 40 units left hides the sprite, and moving it
            // back shows it again, with 0.1 s after each move.
            EffectDirector.activeDirector.camera.ChangeOriginalPosition(rest - new Vector3(40, 0));
            LevelsGroundBaseTests.Run("wait 0.1");
            Assert.False(sr.isVisible);
            EffectDirector.activeDirector.camera.ChangeOriginalPosition(rest);
            LevelsGroundBaseTests.Run("wait 0.1");
            ship.GetComponent<Damageable>().TakeDamage(100);
            // After the kill that follows the lost-and-found cycle, exactly one active dispenser
            // must exist.
            Assert.Equal(1, Active("BulletDispenser(Clone)"));
        }
    }
}

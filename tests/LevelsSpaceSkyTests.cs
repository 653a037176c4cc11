/*
 * Each level test starts a battle with an invulnerable ship, then UntilBoss plays the waves in
 * two-second steps. Each step downs visible big units and takes any rescue pickup, until the boss
 * reference is set. The test then breaks the boss stage by stage with Kill and direct damage,
 * checking screens, the ally unlock and the achievement log. Kill captures the Debug output of one
 * TakeDamage call, so achievement lines are read from its return. Most runs end in
 * AwardAndNextLevel, which counts the award pickups, takes one and checks that a new manager has
 * started the next level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Space 1 and 2, sky 1 and 2 (jobs 17-20), the award and next level (25) and the bosses'
    // achievements (30), each level run by its own manager in BattleScene. The ship is made
    // invulnerable (the buff BaseLevel2Manager gives its ships) so the run does not end early.
    public class LevelsSpaceSkyTests
    {
        static MasterLevelManager Battle(int level, Session.DIFFICULTY_MODE mode)
        {
            // Battle uses the default ship; the buff is added after 0.1 s, once the ship exists.
            MasterLevelManager m = TestGame.Battle(level, mode);
            Run("wait 0.1");
            m.playerShips[0].GetComponent<Damageable>().AddReplaceBuff(BuffDebuff.TYPE.INVULNERABLE, new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, "", -1));
            return m;
        }

        static string Run(params string[] commands) { return TestGame.Play(commands); }

        static Damageable[] Alive(System.Func<Damageable, bool> which)
        {
            // Keeps active, non-player damageables that are not dead and pass which. ToArray takes
            // a snapshot, so callers can kill while iterating.
            return EngineLoop.Objects().Select(o => o.GetComponent<Damageable>())
                .Where(d => d != null && !d.isPlayer && !d.isDead && d.gameObject.activeInHierarchy && which(d)).ToArray();
        }

        // Downs the enemy as the player's shots would; returns what was logged meanwhile.
        static string Kill(Damageable d)
        {
            var lines = new System.Collections.Generic.List<string>();
            System.Action<string> logged = lines.Add;
            Debug.logged += logged;
            // One more than the remaining hp, so the hit is never short; the handler is removed in
            // finally even if TakeDamage throws.
            try { d.TakeDamage(d.getHp() + 1); }
            finally { Debug.logged -= logged; }
            return string.Join("\n", lines);
        }

        // The player takes the named pickup: flies onto it and presses Pickup.
        static bool Take(MasterLevelManager m, string pickup)
        {
            // Matching by prefix lets "AllyRescue" find any numbered rescue clone.
            GameObject p = EngineLoop.Objects().FirstOrDefault(o => o.name.StartsWith(pickup) && o.activeInHierarchy);
            if (p == null) return false;
            // The ship is placed on the pickup instead of flown there. When none is active the
            // method returns false, which UntilBoss ignores.
            m.playerShips[0].transform.position = p.transform.position;
            Run("wait 0.1", "press Pickup", "wait 0.1");
            return true;
        }

        // The waves as a player who downs every big enemy and takes the rescue pickup, until the
        // boss is out; returns what the screen showed meanwhile.
        static string UntilBoss(MasterLevelManager m, System.Action everyStep = null)
        {
            string seen = "";
            // At most 150 steps of two seconds, 300 seconds of game time. everyStep runs after
            // each show, so callers sample state at the same rhythm.
            for (int i = 0; i < 150 && m.activeLevel.spawnedBossReference == null; i++)
            {
                seen += Run("wait 2", "show");
                everyStep?.Invoke();
                // Only visible big units that count as units are killed; smaller enemies are left,
                // since the ship cannot die.
                foreach (var d in Alive(d => d.bigUnit && d.countsAsUnit && d.GetComponent<SpriteRenderer>().isVisible)) Kill(d);
                Take(m, "AllyRescue");
            }
            // One more second and screen after the boss is set, so its arrival text is included.
            return seen + Run("wait 1", "show");
        }

        // After the boss: the award pickups come, the player takes one, the run is saved and the
        // next level starts.
        static string AwardAndNextLevel(MasterLevelManager m, int nextLevel)
        {
            string seen = Run("wait 3");
            // Three seconds after the boss, the active award clones must number exactly
            // SPAWNED_BONUS_AMOUNT.
            Assert.Equal(MasterLevelManager.SPAWNED_BONUS_AMOUNT, EngineLoop.Objects().Count(o => o.name.StartsWith("LevelAward") && o.activeInHierarchy));
            Assert.True(Take(m, "LevelAward"));
            Assert.Single(Session.getInstance().players[0].selectedPickups);
            seen += Run("wait 2.5");
            Assert.Contains("[scene] loading BattleScene", seen);
            Assert.Equal(nextLevel, Session.getInstance().levelNum);
            // After the load, a different manager is active. Its activeLevel is the gameLevels
            // entry for nextLevel, and that level is enabled.
            Assert.NotSame(m, MasterLevelManager.activeManager);
            Assert.Same(MasterLevelManager.activeManager.gameLevels[nextLevel], MasterLevelManager.activeManager.activeLevel.gameObject);
            Assert.True(MasterLevelManager.activeManager.activeLevel.isActiveAndEnabled);
            return seen;
        }

        [Fact]
        public void SpaceLevel1WavesRescueThePriestThenTheTortoiseFightsThroughItsStagesAndDies()
        {
            MasterLevelManager m = Battle(0, Session.DIFFICULTY_MODE.EASY);
            // Level 0 on EASY starts with six waves.
            Assert.Equal(6, m.activeLevel.wavesLeft);
            string seen = UntilBoss(m);
            Assert.Contains("Break through the Oxelg blockade.", seen);
            Assert.Matches("enemy (Rhino|RedMeteor|BlueMeteor)", seen);
            Assert.Contains("enemy Transport", seen);
            Assert.Equal(AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC, Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.ALLIGATOR_PRIEST]);
            Assert.Contains("A large ship is approaching!", seen);

            TortoiseBoss boss = m.activeLevel.spawnedBossReference.GetComponent<TortoiseBoss>();
            seen = Run("wait 5", "show");
            Assert.Contains("My tortoise will crush you!", seen);
            foreach (Damageable turret in boss.stage1turrets) Kill(turret);
            // With the stage-1 turrets gone, nine seconds bring the stage-2 cannons and exactly
            // two CannonShip guards.
            seen = Run("wait 9", "show");
            Assert.True(boss.stage2Cannons.activeSelf);
            Damageable[] guards = Alive(d => d.GetComponent<CannonShip>() != null);
            Assert.Equal(2, guards.Length);
            foreach (Damageable guard in guards)
            {
                // Each guard's two platform turrets, found by child name, die before the guard
                // itself.
                Kill(guard.transform.Find("PlatformTurret1").GetComponent<Damageable>());
                Kill(guard.transform.Find("PlatformTurret2").GetComponent<Damageable>());
                Kill(guard);
            }
            seen += Run("wait 3", "show");
            // With the guards down the shields are off and the stage-3 cannons not on yet; the
            // achievement line comes from Kill's own log.
            Assert.False(boss.stage2Shields.gameObject.activeSelf);
            Assert.True(boss.stage3Cannons.activeSelf == false);
            seen += Kill(boss.damageable) + Run("wait 1", "show");
            Assert.Contains("[steam] achievement achievement_boss_1_dead", seen);
            AwardAndNextLevel(m, 1);
        }

        // Killed on its way to the centre, the tortoise stays dead: no last stand, no stage-3
        // cannons.
        [Fact]
        public void TheTortoiseKilledOnItsWayToTheCentreStaysDead()
        {
            MasterLevelManager m = Battle(0, Session.DIFFICULTY_MODE.NORMAL);
            m.activeLevel.wavesLeft = 1;
            m.activeLevel.majorSpawnDelay = 1;
            UntilBoss(m);
            TortoiseBoss boss = m.activeLevel.spawnedBossReference.GetComponent<TortoiseBoss>();
            Run("wait 5");
            foreach (Damageable turret in boss.stage1turrets) Kill(turret);
            // The shields must come up within twelve seconds, polled every half second.
            Assert.True(Within(12, () => boss.stage2Shields.gameObject.activeSelf));
            foreach (Damageable guard in Alive(d => d.GetComponent<CannonShip>() != null))
            {
                Kill(guard.transform.Find("PlatformTurret1").GetComponent<Damageable>());
                Kill(guard.transform.Find("PlatformTurret2").GetComponent<Damageable>());
                Kill(guard);
            }
            // Half a second after the guards fall the boss is killed. 1.9 s later it has no
            // stage-3 cannons and is still within one unit of y 0.
            Run("wait 0.5");
            Kill(boss.damageable);
            Run("wait 1.9");
            Assert.False(boss.stage3Cannons.activeSelf);
            Assert.True(Mathf.Abs(boss.transform.position.y) < 1);
        }

        // Waits up to the given game time until the condition holds.
        static bool Within(float seconds, System.Func<bool> condition)
        {
            // The condition is checked before each half-second step and once more at the end, so
            // Within(12, …) allows up to 24 waits.
            for (float t = 0; t < seconds && !condition(); t += 0.5f) Run("wait 0.5");
            return condition();
        }

        [Fact]
        public void SpaceLevel2FiresItsLasersRescuesTheSnakeThenTheHunterSweepsAndDies()
        {
            MasterLevelManager m = Battle(1, Session.DIFFICULTY_MODE.NORMAL);
            SpaceLevel2Manager level = (SpaceLevel2Manager)m.activeLevel;
            Assert.Equal(7, level.wavesLeft);
            int laserShots = 0;
            // laserShots counts the steps in which the first level laser was on when sampled; at
            // least one such step must occur.
            string seen = UntilBoss(m, () => laserShots += level.possibleLaserRays[0].turnedOn ? 1 : 0);
            Assert.True(laserShots > 0);
            Assert.Contains("enemy Transport", seen);
            Assert.Equal(AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC, Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.GENTLEMAN_SNAKE]);
            // The first cover box must be on during the boss fight and off after its death.
            Assert.True(level.coverBoxes[0].activeSelf);

            HunterBoss boss = m.activeLevel.spawnedBossReference.GetComponent<HunterBoss>();
            seen = Run("wait 4.5", "show");
            Assert.Contains("enemy HunterBoss", seen);
            // The first laser must fire within three seconds, then any of the other attacks within
            // twenty.
            Assert.True(Within(3, () => boss.possibleLaserRays[0].turnedOn));
            Assert.True(Within(20, () => boss.circlingWeapon.activeSelf || boss.missileWeapon.activeSelf || boss.possibleLaserRays[1].turnedOn));
            seen = Kill(boss.GetComponent<Damageable>()) + Run("wait 3", "show");
            Assert.Contains("[steam] achievement achievement_boss_2_dead", seen);
            Assert.False(level.coverBoxes[0].activeSelf);
            AwardAndNextLevel(m, 2);
        }

        [Fact]
        public void SkyLevel1OnInsaneRescuesTheVeteranThenThePlatformBossRaisesItsTurretRowsLosesPartsAndDies()
        {
            MasterLevelManager m = Battle(2, Session.DIFFICULTY_MODE.INSANE);
            Assert.Equal(7, m.activeLevel.wavesLeft);
            string seen = UntilBoss(m);
            Assert.Contains("enemy TargetingEnemy", seen);
            Assert.Equal(AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC, Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.HUMAN_VETERAN]);

            WeaponPlatformBoss boss = m.activeLevel.spawnedBossReference.GetComponent<WeaponPlatformBoss>();
            // On INSANE the first platform has 30 max hp and the boss 5 hp. Killing that platform
            // kills its bridge and leaves the boss at 3.
            Assert.Equal(30, boss.platforms[0].maxhp);
            Assert.Equal(5, boss.GetComponent<Damageable>().getHp());
            // Row-2 turrets must come up within twenty seconds while row 3 is still off; row 3
            // must then follow within twelve.
            Assert.True(Within(20, () => boss.row2Turrets[0].activeSelf));
            Assert.False(boss.row3Turrets[0].activeSelf);
            Assert.True(Within(12, () => boss.row3Turrets[0].activeSelf));
            Kill(boss.platforms[0]);
            Assert.True(boss.bridges[0].isDead);
            Assert.Equal(3, boss.GetComponent<Damageable>().getHp());
            seen = Kill(boss.mainTower) + Run("wait 3", "show");
            Assert.Contains("[steam] achievement achievement_boss_3_dead", seen);
            AwardAndNextLevel(m, 3);
        }

        [Fact]
        public void SkyLevel2SendsMissilesRescuesTheSamuraiThenTheCarrierOpensDoorsLaunchesAdsFiresBroadsidesAndDies()
        {
            MasterLevelManager m = Battle(3, Session.DIFFICULTY_MODE.NORMAL);
            string seen = UntilBoss(m);
            Assert.Contains("enemy CarrierMissile", seen);
            Assert.Equal(AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC, Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.OXELG_SAMURAI]);

            CarrierBoss boss = m.activeLevel.spawnedBossReference.GetComponent<CarrierBoss>();
            // Left rocket doors must open within ten seconds and an active CarrierAd within
            // twelve.
            Assert.True(Within(10, () => boss.rocketDoorsLeft[0].activeSelf));
            Assert.True(Within(12, () => EngineLoop.Objects().Any(o => o.name.StartsWith("CarrierAd") && o.activeInHierarchy)));
            // Damage of 60 percent of current hp brings the first broadsider on within one second.
            boss.damageable.TakeDamage(boss.damageable.getHp() * 0.6f);
            Assert.True(Within(1, () => boss.broadSiders[0].activeSelf));
            seen = Kill(boss.damageable) + Run("wait 3", "show");
            Assert.Contains("[steam] achievement achievement_boss_4_dead", seen);
            AwardAndNextLevel(m, 4);
        }
    }
}

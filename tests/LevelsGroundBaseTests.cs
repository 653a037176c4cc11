/*
 * Helpers that start a saved run at a level, make the player ship invulnerable, shoot down visible
 * enemies, step time until a condition, record screens and fly the ship to a point to take a
 * pickup; LevelTests reuses them. Every step goes through Run, which returns what TestGame.Play
 * logged for the commands, so helpers build their results by joining those strings. The tests
 * follow one order: Start, Invulnerable, FightWaves, then the boss warning, WaitForBoss, damage to
 * the boss, and Take on the award, which loads the next level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Ground 1 and 2, base 1 and 2 (jobs 21-24), each started as Continue starts a saved run at
    // that level, with its own manager running. The waves' major timer is shortened to keep the
    // runs short.
    public class LevelsGroundBaseTests
    {
        internal static MasterLevelManager Start(int level, Session.DIFFICULTY_MODE mode, bool started = false)
        {
            // Clearing the list makes each test see only its own unlocks.
            SteamStandIn.unlocked.Clear();
            // started is passed negated to TestGame.Battle; the tests that call TestGame.Start
            // first and edit the session pass true. The 0.1 s wait lets the scene run before the
            // caller touches the manager.
            MasterLevelManager m = TestGame.Battle(level, mode, ShipDescriptor.SHIP_TYPE.BASIC, 1, !started);
            Run("wait 0.1");
            return m;
        }

        internal static string Run(params string[] commands) { return TestGame.Play(commands); }

        // The ship cannot die; every enemy on the field is shot down, as a player clearing the
        // screen would.
        internal static void Invulnerable(MasterLevelManager m)
        {
            // The buff goes on before any fighting, because every later step relies on a ship that
            // survives long waves.
            m.playerShips[0].GetComponent<Damageable>().AddReplaceBuff(BuffDebuff.TYPE.INVULNERABLE, new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, "", -1));
        }

        internal static void ShootAll()
        {
            // ToList takes a snapshot, so objects created or removed by a kill cannot disturb the
            // loop.
            foreach (GameObject go in EngineLoop.Objects().ToList())
            {
                Damageable d = go.GetComponent<Damageable>();
                // An object is hit only if it is active, not the player, has an enabled collider
                // and a visible sprite, is not dead and has hp above zero. Damage equal to its hp
                // then brings it to zero. Parts with their collider off, such as the spider's
                // pilot before its second stage, are skipped as a player's shots would miss them.
                if (d != null && go.activeInHierarchy && !d.isPlayer && go.GetComponent<Collider2D>().enabled && go.GetComponent<SpriteRenderer>().isVisible && !d.isDead && d.getHp() > 0)
                    d.TakeDamage(d.getHp());
            }
        }

        // Clears the field every second until the level warns of its boss, or until the given
        // object shows.
        internal static string FightWaves(MasterLevelManager m, float seconds, string until = null)
        {
            var log = new System.Text.StringBuilder();
            // The loop stops at the first of three events: seconds one-second steps have run,
            // bossSpawned is true, or TestGame.Find(until) returns an object. With until null,
            // only the first two apply. For example, FightWaves(m, 40, "AllyRescue4(Clone)") stops
            // as soon as the rescue pickup exists and leaves it for Take.
            for (int i = 0; i < seconds && !m.activeLevel.bossSpawned && (until == null || TestGame.Find(until) == null); i++)
            {
                // The show comes before the shooting, so the logged screens hold the enemies as
                // they arrived.
                log.Append(Run("wait 1", "show"));
                ShootAll();
            }
            return log.ToString();
        }

        // Runs in steps of a tenth of a second until the condition holds, for at most that long.
        internal static bool Until(System.Func<bool> condition, float seconds)
        {
            // The condition is checked before each 0.1 s step and once more at the end. A
            // condition that already holds costs no game time, and one that turns true on the last
            // step still counts. Ten seconds allows about a hundred waits; adding 0.1 in a float
            // can add one more.
            for (float t = 0; t < seconds && !condition(); t += 0.1f) Run("wait 0.1");
            return condition();
        }

        // What the screen showed every half second for that long.
        internal static string Watch(float seconds)
        {
            string log = "";
            // Each step waits half a second and then shows the screen, so Watch(2) gives four
            // screens and Watch(1.5f) gives three.
            for (float t = 0; t < seconds; t += 0.5f) log += Run("wait 0.5", "show");
            return log;
        }

        // After the warning: runs until the boss is there.
        internal static void WaitForBoss(MasterLevelManager m)
        {
            // The test fails if no boss reference appears within ten seconds.
            Assert.True(Until(() => m.activeLevel.spawnedBossReference != null, 10));
        }

        // Flies the ship onto the pickup nearest (x, y) and takes it.
        internal static string Take(MasterLevelManager m, float x, float y)
        {
            string log = "";
            // The ship is steered with the movement axes rather than placed. It stops within 6
            // units of the target or after 100 steps of 0.05 s.
            for (int i = 0; i < 100 && (new Vector3(x, y) - m.playerShips[0].transform.position).magnitude > 6; i++)
            {
                Vector3 d = new Vector3(x, y) - m.playerShips[0].transform.position;
                // Each axis is the distance on that axis divided by 20 and clamped to [-1, 1]. For
                // a target 100 units right and 10 below, Horizontal is 1 and Vertical is -0.5.
                // InvariantCulture keeps the decimal point a dot whatever the locale.
                log += Run("axis Move Horizontal " + Mathf.Clamp(d.x / 20, -1, 1).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    "axis Move Vertical " + Mathf.Clamp(d.y / 20, -1, 1).ToString(System.Globalization.CultureInfo.InvariantCulture), "wait 0.05");
            }
            // The axes are zeroed before the press, so the ship stays on the spot while it takes
            // the pickup.
            return log + Run("axis Move Horizontal 0", "axis Move Vertical 0", "wait 0.1", "press Pickup", "wait 0.1");
        }

        [Fact]
        public void GroundOneRescuesTheOwlWarnsOfTheRotatingBossWhichSpinsFasterAtHalfHpAndDiesForTheAward()
        {
            MasterLevelManager m = Start(4, Session.DIFFICULTY_MODE.INSANE);
            Invulnerable(m);
            GenericLevelManager level = m.activeLevel;
            Assert.IsType<GroundLevel1Manager>(level);
            // Level 4 on INSANE must be a GroundLevel1Manager with seven waves.
            Assert.Equal(7, level.wavesLeft);
            level.majorSpawnDelay = 3;
            string log = Run("wait 3", "show");
            Assert.Contains("Clear the way on the ground.", log);
            log = Run("wait 5", "show");
            // The opening line must show within three seconds and the taunt within five more.
            Assert.Contains("You will not reach the surface!", log);
            // Halfway the transport brings the owl; shot down, it drops the rescue pickup.
            log = FightWaves(m, 40, "AllyRescue4(Clone)");
            // The rescue prompt must be on screen as soon as the pickup appears. After three
            // seconds the ship takes the pickup at (0,0), and the owl must then be unlocked in the
            // session.
            Assert.Contains("Rescue the ally!", Run("show"));
            log = Run("wait 3") + Take(m, 0, 0) + Run("wait 2", "show");
            Assert.True(Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.OWL_BRUTE));
            // Up to sixty more one-second steps run until the boss flag, and the freed ally's line
            // must appear in those screens.
            log += FightWaves(m, 60);
            Assert.Contains("text Canvas/DialogBox/Text: Free at last!", log);

            // The warning, then the boss slides in, spins and fires; below half hp its second
            // guns grow out and it sways; at death it shrinks away and the awards come.
            log = Watch(2);
            Assert.Contains("text Canvas/DialogBox/Text: A spinning fortress is approaching!", log);
            Assert.Contains("audio sound 0: alarm", log);
            WaitForBoss(m);
            RotatingBoss boss = level.spawnedBossReference.GetComponent<RotatingBoss>();
            log = Watch(6);
            Assert.Contains("Spin, my fortress!", log);
            Assert.Contains("enemy RotatingBoss at 165,0: hp 110/110", log);
            Assert.False(boss.stage2weapons.activeSelf);
            // 60 of its 110 hp leaves 50, below half. Within two seconds the second-stage weapons
            // must be on and the boss must have left y 0.
            boss.damageable.TakeDamage(60);
            Run("wait 2");
            Assert.True(boss.stage2weapons.activeSelf);
            Assert.NotEqual(0, boss.transform.position.y);
            // The remaining 50 hp kills it; three seconds of screens cover the achievement and the
            // dying line.
            boss.damageable.TakeDamage(50);
            log = Watch(3);
            Assert.Contains("achievement_boss_5_dead", SteamStandIn.unlocked);
            Assert.Contains("It stopped spinning...", log);
            Assert.True(level.spawnedBossReference == null);
            // Taking the award at (-160,-75) loads BattleScene within 2.5 s. levelNum moves from 4
            // to 5, and exactly one selected pickup is kept.
            log = Take(m, -160, -75) + Run("wait 2.5");
            Assert.Contains("[scene] loading BattleScene", log);
            Assert.Equal(5, Session.getInstance().levelNum);
            Assert.Single(Session.getInstance().players[0].selectedPickups);
        }

        [Fact]
        public void GroundTwoOnEasyRescuesTheGirlAndItsShieldedBossBashesDropsTheShieldBelowEightyPercentAndDies()
        {
            MasterLevelManager m = Start(5, Session.DIFFICULTY_MODE.EASY);
            Invulnerable(m);
            GenericLevelManager level = m.activeLevel;
            // Level 5 on EASY starts with six waves.
            Assert.Equal(6, level.wavesLeft);
            level.majorSpawnDelay = 3;
            string log = Run("wait 8", "show");
            Assert.Contains("My shield is unbreakable!", log);
            log = FightWaves(m, 40, "AllyRescue5(Clone)");
            Run("wait 3");
            log = Take(m, 0, 0) + FightWaves(m, 60);
            Assert.True(Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.UNKILLABLE_GIRL));
            Assert.Contains("text Canvas/DialogBox/Text: You came for me!", log);

            log = Watch(2);
            Assert.Contains("text Canvas/DialogBox/Text: The shielded ship is approaching!", log);
            WaitForBoss(m);
            ShieldedBoss boss = level.spawnedBossReference.GetComponent<ShieldedBoss>();
            log = Watch(6);
            Assert.Contains("Try to get past my shield!", log);
            Assert.Contains("enemy ShieldedBoss at 87.5,0: hp 80/80", log);
            float shieldX = boss.shield.transform.position.x;
            // The test records the shield's x and waits until the shield is more than 200 units
            // left of it; a TopEngine must then be on screen.
            Assert.True(Until(() => boss.shield.transform.position.x < shieldX - 200, 10));
            Assert.Contains("enemy TopEngine", Run("show"));
            // 20 of 80 hp leaves 60, which is 75 percent. Within eight seconds the second-stage
            // weapons must be on and the shield off, and a second later the boss has left y 0.
            boss.damageable.TakeDamage(20);
            Assert.True(Until(() => boss.stage2weapons.activeSelf, 8));
            Assert.False(boss.shield.activeSelf);
            Run("wait 1");
            Assert.NotEqual(0, boss.transform.position.y);
            // The remaining 60 hp kills it.
            boss.damageable.TakeDamage(60);
            log = Watch(3);
            Assert.Contains("achievement_boss_6_dead", SteamStandIn.unlocked);
            Assert.Contains("My shield... failed...", log);
            // The award at (0,-75) leads to level 6.
            log = Take(m, 0, -75) + Run("wait 2.5");
            Assert.Contains("[scene] loading BattleScene", log);
            Assert.Equal(6, Session.getInstance().levelNum);
        }

        // Killed near the end of a shield bash, the boss dies without starting its second stage.
        [Fact]
        public void TheShieldedBossKilledDuringABashStaysDead()
        {
            MasterLevelManager m = Start(5, Session.DIFFICULTY_MODE.EASY);
            Invulnerable(m);
            GenericLevelManager level = m.activeLevel;
            // One wave and a one-second delay bring the boss quickly.
            level.wavesLeft = 1;
            level.majorSpawnDelay = 1;
            FightWaves(m, 30);
            WaitForBoss(m);
            ShieldedBoss boss = level.spawnedBossReference.GetComponent<ShieldedBoss>();
            Run("wait 5");
            float shieldX = boss.shield.transform.position.x;
            // The test allows up to twenty seconds for the shield to move 200 units, then two more
            // so the kill lands late in the bash.
            Assert.True(Until(() => boss.shield.transform.position.x < shieldX - 200, 20));
            Run("wait 2");
            // 80 is the boss's full hp on EASY in the test above, so this one hit kills it.
            boss.damageable.TakeDamage(80);
            Run("wait 1.9");
            Assert.False(boss.stage2weapons.activeSelf);
            // 1.9 s after the kill, the second stage must not have started and the boss must still
            // be at y 0.
            Assert.Equal(0, boss.transform.position.y);
        }

        [Fact]
        public void BaseOneBringsTheTransportAndAPlotTalkAndItsSpiderLosesItsEyesChargesAndDiesWithItsPilot()
        {
            // The session is created first so that the priest's status can be set before Start(…,
            // true) builds the battle from it.
            TestGame.Start();
            Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.ALLIGATOR_PRIEST] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
            MasterLevelManager m = Start(6, Session.DIFFICULTY_MODE.NORMAL, true);
            Invulnerable(m);
            GenericLevelManager level = m.activeLevel;
            level.majorSpawnDelay = 3;
            string log = Run("wait 8", "show");
            Assert.Contains("The base will be your grave!", log);
            // The priest's progress is read before the waves, so the plot talk must raise it by
            // exactly one.
            int progress = Session.getInstance().allyProgress[0][(int)AllyDescriptor.AType.ALLIGATOR_PRIEST];
            log = FightWaves(m, 150);
            Assert.Contains("text Canvas/DialogBox/Name: Priest", log);
            Assert.Contains("enemy Transport", log);
            Assert.Equal(progress + 1, Session.getInstance().allyProgress[0][(int)AllyDescriptor.AType.ALLIGATOR_PRIEST]);

            log = Watch(2);
            Assert.Contains("The spider is approaching!", log);
            WaitForBoss(m);
            log = Watch(2);
            Assert.Contains("text Canvas/DialogBox/Text: My spider", log);
            SpiderBoss boss = level.spawnedBossReference.GetComponent<SpiderBoss>();
            log = Watch(6);
            // The spider starts with 4 hp and its pilot's collider off, so neither ShootAll nor
            // shots can reach the pilot yet.
            Assert.Contains("enemy SpiderBoss at 200,0: hp 4/4", log);
            Assert.False(boss.pilot.GetComponent<Collider2D>().enabled);
            Assert.Contains("enemy BossFighter", log);
            // Ten damage to every eye puts the boss in STAGE2 within 0.1 s. The main stats
            // damageable then reads 0 hp, the pilot's collider is on, and the stage-1 weapons give
            // way to stage 2.
            foreach (Damageable eye in boss.eyes) eye.TakeDamage(10);
            Run("wait 0.1");
            Assert.Equal(SpiderBoss.BossState.STAGE2, boss.curState);
            Assert.Equal(0, boss.mainDamageableForStats.getHp());
            Assert.True(boss.pilot.GetComponent<Collider2D>().enabled);
            Assert.True(boss.Stage2Weapons.activeSelf);
            Assert.False(boss.Stage1Weapons.activeSelf);
            // An x below 100 within ten seconds means a charge is under way when the pilot is hit.
            Assert.True(Until(() => boss.transform.position.x < 100, 10));
            // Killed in the middle of a charge, the dying boss stays where it is.
            boss.pilot.GetComponent<Damageable>().TakeDamage(30);
            // x is read after the kill and must not change during two seconds of screens.
            float x = boss.transform.position.x;
            log = Watch(2);
            Assert.Equal(x, boss.transform.position.x);
            Assert.Contains("achievement_boss_7_dead", SteamStandIn.unlocked);
            Assert.Contains("The spider is dead...", log);
            Run("wait 5");
            // After five seconds for the awards, the one at (160,-75) leads to level 7.
            log = Take(m, 160, -75) + Run("wait 2.5");
            Assert.Contains("[scene] loading BattleScene", log);
            Assert.Equal(7, Session.getInstance().levelNum);
        }

        [Fact]
        public void BaseTwoSendsBarricadesAndItsKingFiresLasersAmongGuardshipsThenFlyingPastHimEndsTheGame()
        {
            TestGame.Start();
            // Ally indices 1 to 4 are set to KNOW_ALL. With them the king offers both endings
            // below, whereas LevelTests, without them, sees only ramming.
            for (int a = 1; a <= 4; a++) Session.getInstance().allyUnlockStatus[a] = AllyDescriptor.AllyUnlockStatus.KNOW_ALL;
            MasterLevelManager m = Start(7, Session.DIFFICULTY_MODE.NORMAL, true);
            Invulnerable(m);
            GenericLevelManager level = m.activeLevel;
            level.majorSpawnDelay = 3;
            string log = Run("wait 8", "show");
            Assert.Contains("You have come far. This is the end.", log);
            log = FightWaves(m, 150);
            Assert.Contains("enemy ShootingBarricade", log);
            Assert.Contains("enemy Transport", log);

            log = Watch(2);
            Assert.Contains("The king is approaching!", log);
            WaitForBoss(m);
            log = Watch(6);
            Assert.Contains("text Canvas/DialogBox/Text: Kneel", log);
            FinalBoss boss = level.spawnedBossReference.GetComponent<FinalBoss>();
            // The test waits for either laser; the guardships then sit at y 127.5 and -127.5 with
            // 15 hp each.
            Assert.True(Until(() => boss.leftLaser.turnedOn || boss.rightLaser.turnedOn, 10));
            log = Run("show");
            Assert.Contains("enemy KingGuardship at", log);
            Assert.Contains(",127.5: hp 15/15", log);
            Assert.Contains(",-127.5: hp 15/15", log);
            boss.damageable.TakeDamage(60);
            // After 60 damage, both lasers must be on at once within twelve seconds, and 40 more
            // damage kills the king.
            Assert.True(Until(() => boss.leftLaser.turnedOn && boss.rightLaser.turnedOn, 12));
            boss.damageable.TakeDamage(40);
            log = Watch(1.5f);
            Assert.Contains("achievement_boss_8_dead", SteamStandIn.unlocked);
            Assert.Contains("This cannot be...", log);
            // The guardships are gone one second after the death, and a second later both ending
            // choices are offered.
            Assert.DoesNotContain("enemy KingGuardship", Run("wait 1", "show"));
            log = Run("wait 1", "show");
            Assert.Contains("Fly past the king", log);
            Assert.Contains("Ram the king", log);

            // The pickup at (0,85) chooses survival. After thirty seconds time is stopped at scale
            // 0, and the session has no game in progress.
            log = Take(m, 0, 85) + Watch(30);
            Assert.Contains("achievement_happy_ending", SteamStandIn.unlocked);
            Assert.Contains("Let's go home.", log);
            Assert.Contains("text Canvas/GameCompleteMenu/Result: Mission complete: survival", log);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Session.getInstance().gameInProgress);
        }
    }
}

using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LevelsGroundBaseTests
    {
        static MasterLevelManager Start(int level, Session.DIFFICULTY_MODE mode, bool started = false)
        {
            if (!started) TestGame.Start();
            TranslationHandler.getInstance().SetLanguage("en");
            Session s = Session.getInstance();
            s.settings.playTutorial = false;
            s.PrepareForGame(1, level);
            s.difficultyMode = mode;
            s.players[0].SelectShip(ShipDescriptor.SHIP_TYPE.BASIC);
            s.players[0].maxCharactersInBattle = 1;
            EngineLoop.LoadScene("BattleScene");
            Run("wait 0.1");
            return MasterLevelManager.activeManager;
        }

        static string Run(params string[] commands)
        {
            string log = TestGame.Run(commands);
            Assert.DoesNotContain("EXCEPTION", log);
            return log;
        }

        // The ship cannot die; every enemy on the field is shot down, as a player clearing the
        // screen would.
        static void Invulnerable(MasterLevelManager m)
        {
            m.playerShips[0].GetComponent<Damageable>().AddReplaceBuff(BuffDebuff.TYPE.INVULNERABLE, new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, "", -1));
        }

        static void ShootAll()
        {
            foreach (GameObject go in EngineLoop.Objects().ToList())
            {
                Damageable d = go.GetComponent<Damageable>();
                if (d != null && go.activeInHierarchy && !d.isPlayer && go.GetComponent<Collider2D>().enabled && go.GetComponent<SpriteRenderer>().isVisible && !d.isDead && d.getHp() > 0)
                    d.TakeDamage(d.getHp());
            }
        }

        // Clears the field every second until the level warns of its boss, or until the given
        // object shows.
        static string FightWaves(MasterLevelManager m, float seconds, string until = null)
        {
            var log = new System.Text.StringBuilder();
            for (int i = 0; i < seconds && !m.activeLevel.bossSpawned && (until == null || TestGame.Find(until) == null); i++)
            {
                log.Append(Run("wait 1", "show"));
                ShootAll();
            }
            return log.ToString();
        }

        // Flies the ship onto the pickup nearest (x, y) and takes it.
        static string Take(MasterLevelManager m, float x, float y)
        {
            Vector3 ship = m.playerShips[0].transform.position;
            string log = "";
            for (int i = 0; i < 100 && (new Vector3(x, y) - m.playerShips[0].transform.position).magnitude > 6; i++)
            {
                Vector3 d = new Vector3(x, y) - m.playerShips[0].transform.position;
                log += Run("axis Move Horizontal " + Mathf.Clamp(d.x / 20, -1, 1).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    "axis Move Vertical " + Mathf.Clamp(d.y / 20, -1, 1).ToString(System.Globalization.CultureInfo.InvariantCulture), "wait 0.05");
            }
            return log + Run("axis Move Horizontal 0", "axis Move Vertical 0", "wait 0.1", "press Pickup", "wait 0.1");
        }

        [Fact]
        public void GroundOneRescuesTheOwlWarnsOfTheRotatingBossWhichSpinsFasterAtHalfHpAndDiesForTheAward()
        {
            MasterLevelManager m = Start(4, Session.DIFFICULTY_MODE.INSANE);
            Invulnerable(m);
            GenericLevelManager level = m.activeLevel;
            Assert.IsType<GroundLevel1Manager>(level);
            Assert.Equal(7, level.wavesLeft);
            level.majorSpawnDelay = 3;
            string log = Run("wait 3", "show");
            Assert.Contains("Clear the way on the ground.", log);
            log = Run("wait 5", "show");
            Assert.Contains("You will not reach the surface!", log);
            // Halfway the transport brings the owl; shot down, it drops the rescue pickup.
            log = FightWaves(m, 40, "AllyRescue4(Clone)");
            Assert.Contains("Rescue the ally!", Run("show"));
            log = Run("wait 3") + Take(m, 0, 0) + Run("wait 2", "show");
            Assert.True(Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.OWL_BRUTE));
            log += FightWaves(m, 60);
            Assert.Contains("text Canvas/DialogBox/Text: Free at last!", log);
            System.IO.File.WriteAllText("/tmp/gb/g1.txt", log);

            // The warning, then the boss slides in, spins and fires; below half hp its second
            // guns grow out and it sways; at death it shrinks away and the awards come.
            log = Run("wait 2", "show");
            System.IO.File.WriteAllText("/tmp/gb/g1w.txt", log);
            Assert.Contains("text Canvas/DialogBox/Text: A spinning fortress is approaching!", log);
            Assert.Contains("audio sound 0: alarm", log);
            Run("wait 3");
            RotatingBoss boss = level.spawnedBossReference.GetComponent<RotatingBoss>();
            log = Run("wait 5", "show");
            Assert.Contains("Spin, my fortress!", log);
            Assert.Contains("enemy RotatingBoss at 165,0: hp 110/110", log);
            Assert.False(boss.stage2weapons.activeSelf);
            boss.damageable.TakeDamage(60);
            log = Run("wait 2", "show");
            Assert.True(boss.stage2weapons.activeSelf);
            Assert.NotEqual(0, boss.transform.position.y);
            System.IO.File.WriteAllText("/tmp/gb/g1b.txt", log);
            boss.damageable.TakeDamage(50);
            log = Run("wait 3", "show");
            Assert.Contains("achievement_boss_5_dead", SteamStandIn.unlocked);
            Assert.Contains("It stopped spinning...", log);
            Assert.True(level.spawnedBossReference == null);
            System.IO.File.WriteAllText("/tmp/gb/g1c.txt", log);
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
            Assert.Equal(6, level.wavesLeft);
            level.majorSpawnDelay = 3;
            string log = Run("wait 8", "show");
            Assert.Contains("My shield is unbreakable!", log);
            log = FightWaves(m, 40, "AllyRescue5(Clone)");
            Run("wait 3");
            log = Take(m, 0, 0) + FightWaves(m, 60);
            Assert.True(Session.getInstance().isAllyUnlocked(AllyDescriptor.AType.UNKILLABLE_GIRL));
            Assert.Contains("text Canvas/DialogBox/Text: You came for me!", log);

            log = Run("wait 2", "show");
            Assert.Contains("text Canvas/DialogBox/Text: The shielded ship is approaching!", log);
            Run("wait 3");
            ShieldedBoss boss = level.spawnedBossReference.GetComponent<ShieldedBoss>();
            log = Run("wait 5", "show");
            Assert.Contains("Try to get past my shield!", log);
            Assert.Contains("enemy ShieldedBoss at 87.5,0: hp 80/80", log);
            float shieldX = boss.shield.transform.position.x;
            log = Run("wait 7", "show");
            Assert.InRange(boss.shield.transform.position.x, -300, shieldX - 200);
            Assert.Contains("enemy TopEngine", log);
            boss.damageable.TakeDamage(20);
            Run("wait 4");
            Assert.False(boss.shield.activeSelf);
            Assert.True(boss.stage2weapons.activeSelf);
            log = Run("wait 1", "show");
            Assert.NotEqual(0, boss.transform.position.y);
            boss.damageable.TakeDamage(60);
            log = Run("wait 3", "show");
            Assert.Contains("achievement_boss_6_dead", SteamStandIn.unlocked);
            Assert.Contains("My shield... failed...", log);
            log = Take(m, 0, -75) + Run("wait 2.5");
            Assert.Contains("[scene] loading BattleScene", log);
            Assert.Equal(6, Session.getInstance().levelNum);
        }

        [Fact]
        public void BaseOneBringsTheTransportAndAPlotTalkAndItsSpiderLosesItsEyesChargesAndDiesWithItsPilot()
        {
            TestGame.Start();
            Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.ALLIGATOR_PRIEST] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
            MasterLevelManager m = Start(6, Session.DIFFICULTY_MODE.NORMAL, true);
            Invulnerable(m);
            GenericLevelManager level = m.activeLevel;
            level.majorSpawnDelay = 3;
            string log = Run("wait 8", "show");
            Assert.Contains("The base will be your grave!", log);
            int progress = Session.getInstance().allyProgress[0][(int)AllyDescriptor.AType.ALLIGATOR_PRIEST];
            var sw = System.Diagnostics.Stopwatch.StartNew();
            log = FightWaves(m, 150);
            System.IO.File.WriteAllText("/tmp/gb/b1f.txt", sw.ElapsedMilliseconds + " " + level.bossSpawned + " " + level.wavesLeft + " " + m.bigUnits);
            Assert.Contains("text Canvas/DialogBox/Name: Priest", log);
            Assert.Contains("enemy Transport", log);
            Assert.Equal(progress + 1, Session.getInstance().allyProgress[0][(int)AllyDescriptor.AType.ALLIGATOR_PRIEST]);

            log = Run("wait 2", "show");
            Assert.Contains("The spider is approaching!", log);
            log = Run("wait 4", "show");
            Assert.Contains("text Canvas/DialogBox/Text: My spider", log);
            SpiderBoss boss = level.spawnedBossReference.GetComponent<SpiderBoss>();
            log = Run("wait 3", "show");
            Assert.Contains("enemy SpiderBoss at 200,0: hp 4/4", log);
            Assert.False(boss.pilot.GetComponent<Collider2D>().enabled);
            log = Run("wait 3", "show");
            Assert.Contains("enemy BossFighter", log);
            foreach (Damageable eye in boss.eyes) eye.TakeDamage(10);
            log = Run("wait 0.1");
            Assert.Equal(SpiderBoss.BossState.STAGE2, boss.curState);
            Assert.Equal(0, boss.mainDamageableForStats.getHp());
            Assert.True(boss.pilot.GetComponent<Collider2D>().enabled);
            Assert.True(boss.Stage2Weapons.activeSelf);
            Assert.False(boss.Stage1Weapons.activeSelf);
            Run("wait 6.5");
            Assert.InRange(boss.transform.position.x, -100, 150);
            boss.pilot.GetComponent<Damageable>().TakeDamage(30);
            log = Run("wait 7", "show");
            Assert.Contains("achievement_boss_7_dead", SteamStandIn.unlocked);
            Assert.Contains("The spider is dead...", log);
            log = Take(m, 160, -75) + Run("wait 2.5");
            Assert.Contains("[scene] loading BattleScene", log);
            Assert.Equal(7, Session.getInstance().levelNum);
        }

        [Theory]
        [InlineData(4)]
        [InlineData(5)]
        [InlineData(6)]
        [InlineData(7)]
        public void Explore(int level)
        {
            MasterLevelManager m = Start(level, Session.DIFFICULTY_MODE.NORMAL);
            m.playerShips[0].GetComponent<Damageable>().AddReplaceBuff(BuffDebuff.TYPE.INVULNERABLE, new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, "", -1));
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var log = new System.Text.StringBuilder();
            for (int i = 0; i < 60; i++)
            {
                string l = TestGame.Run("wait 5");
                var lv = m.activeLevel;
                log.AppendLine("t=" + (i + 1) * 5 + " waves " + lv.wavesLeft + " big " + m.bigUnits + " small " + m.smallUnits + " boss " + lv.bossSpawned + " " + (lv.spawnedBossReference != null ? lv.spawnedBossReference.name + " hp " + lv.spawnedBossReference.GetComponent<Damageable>().getHp() : ""));
                if (l.Contains("EXCEPTION")) { log.AppendLine(l); break; }
                if (lv.spawnedBossReference != null) { log.AppendLine(TestGame.Run("show")); break; }
            }
            System.IO.File.WriteAllText("/tmp/gb/explore" + level + ".txt", log + "\nTIME " + sw.ElapsedMilliseconds);
        }
    }
}

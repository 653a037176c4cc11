/*
 * Drives whole battles through TestGame and checks what comes out of them. Each test builds a
 * battle with Battle and feeds scripted input commands through Run. Enemy places still targets in
 * the ship's path. The tests then assert on positions, hp, special charges, score, Session state,
 * or the text that a trailing "show" command returns. Several tests call Battle more than once.
 * Each call replaces the MasterLevelManager in hand, so later asserts read only the newest battle.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The battle core (jobs 11-16) through BattleScene as MasterLevelManager builds it, with the
    // loadout prepared the way TitleScreenMenu prepares it. The level's own manager is switched off
    // before its first frame, so only what a test spawns through MasterLevelManager flies.
    public class BattleTests
    {
        /// <summary>
        /// The ally count passed to TestGame.Battle is taken from the params array, so a call with
        /// no allies asks for zero.
        /// </summary>
        static MasterLevelManager Battle(ShipDescriptor.SHIP_TYPE ship, Session.DIFFICULTY_MODE mode, params AllyDescriptor.AType[] allies)
        {
            MasterLevelManager m = TestGame.Battle(0, mode, ship, allies.Length, true, allies);
            m.activeLevel.enabled = false;
            // A tenth of a second of play runs with the level manager already off, so the caller
            // gets a battle that has played its first frames.
            Run("wait 0.1");
            return m;
        }

        /// <summary>
        /// The returned string serves two purposes. Tests search it as a log for lines like
        /// "OXELG!" or "[scene] loading TitleScreen", and when the commands end with "show" they
        /// search it as a screen dump.
        /// </summary>
        static string Run(params string[] commands) { return TestGame.Play(commands); }

        /// <summary>
        /// Index 0 is player one's ship; every test here plays as one player.
        /// </summary>
        static Damageable Ship(MasterLevelManager m) { return m.playerShips[0].GetComponent<Damageable>(); }

        // A still enemy (speed 0) at the given place, facing the ship.
        static Damageable Enemy(MasterLevelManager m, GameObject prefab, float x, float y)
        {
            m.SpawnStraightMovingShip(prefab, x, y, 0, Quaternion.Euler(0, 0, 90));
            // Takes the last matching Damageable in EngineLoop.Objects' order as the one just
            // spawned. It must be a non-player, active object whose name starts with the prefab's
            // name, since clones are named "Name(Clone)". Last throws when nothing matches, so a
            // failed spawn fails the test here.
            return EngineLoop.Objects().Select(o => o.GetComponent<Damageable>())
                .Last(d => d != null && !d.isPlayer && d.gameObject.name.StartsWith(prefab.name) && d.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ShipFliesInsideTheScreenFiresBurstHitscanAndLaserPicksUpWeaponsAndChangesFormation()
        {
            MasterLevelManager m = Battle(ShipDescriptor.SHIP_TYPE.BASIC, Session.DIFFICULTY_MODE.NORMAL, AllyDescriptor.AType.OWL_BRUTE);
            // Holding up and left for two seconds drives the ship into the top-left corner. The
            // two range checks then show it stopped at the screen edge instead of leaving it.
            Run("axis Move Vertical 1", "axis Move Horizontal -1", "wait 2", "axis Move Vertical 0", "axis Move Horizontal 0");
            Vector3 pos = m.playerShips[0].transform.position;
            Assert.InRange(pos.y, 160, 166);
            Assert.InRange(pos.x, -306, -300);
            // Short timed moves bring the ship back down and right before the enemy is placed at
            // its height.
            Run("axis Move Vertical -1", "wait 0.54", "axis Move Vertical 0", "axis Move Horizontal 1", "wait 0.34", "axis Move Horizontal 0");

            float y = m.playerShips[0].transform.position.y;
            Damageable burstTarget = Enemy(m, m.basicFighterPrefab, 150, y);
            // The trailing space in "score 7 " keeps a larger score such as 70 from passing the
            // check.
            string screen = Run("hold Attack", "wait 1", "release Attack", "show");
            Assert.True(burstTarget.isDead);
            Assert.Contains("score 7 ", screen);

            // Formation: the owl moves from beside the ship to behind it in a line.
            Run("press Formation Change", "wait 0.5");
            // The owl is read at index 1, the same slot where the later formation test finds its
            // first ally.
            Vector3 owl = m.allies[0][1].transform.position - m.playerShips[0].transform.position;
            Assert.InRange(owl.x, -45, -35);
            Assert.InRange(owl.y, -5, 5);

            // A dropped weapon under the ship is taken with Pickup.
            m.bonusHandler.CreateRandomWeaponPickup(m.playerShips[0].transform.position.x, m.playerShips[0].transform.position.y);
            // The wait lets the dropped pickup settle under the ship before Pickup is pressed. The
            // following asserts show the selected weapon left the default and is one of the bonus
            // handler's droppable weapons.
            Run("wait 0.1", "press Pickup", "wait 0.1");
            Assert.NotEqual(WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL, Session.getInstance().players[0].selectedWeapon);
            Assert.Contains(m.bonusHandler.droppableWeapons, w => w.GetComponent<WeaponRegistrator>().wType == Session.getInstance().players[0].selectedWeapon);

            // The hitscan ship and the laser ship hurt the enemy in front.
            foreach (var ship in new[] { ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE, ShipDescriptor.SHIP_TYPE.SHIP_SIX })
            {
                // Each pass builds a fresh battle on INSANE. Its tortoise is placed 100 units
                // ahead at the ship's height.
                m = Battle(ship, Session.DIFFICULTY_MODE.INSANE);
                Damageable target = Enemy(m, m.tortoiseEnemyPrefab, 100, m.playerShips[0].transform.position.y);
                Run("hold Attack", "wait 1", "release Attack");
                // The range rules out both no damage and a kill: hp must have dropped by at least
                // 2 and still be 1 or more.
                Assert.InRange(target.getHp(), 1, target.maxhp - 2);
            }
        }

        [Fact]
        public void ADisabledWeaponStopsFiringAndALaserTurnedBackOnWhileHidingStaysOn()
        {
            foreach (var ship in new[] { ShipDescriptor.SHIP_TYPE.BASIC, ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE })
            {
                MasterLevelManager m = Battle(ship, Session.DIFFICULTY_MODE.NORMAL);
                Damageable target = Enemy(m, m.tortoiseEnemyPrefab, 100, m.playerShips[0].transform.position.y);
                WeaponRegistrator gun = m.playerShips[0].GetComponentInChildren<WeaponRegistrator>();
                // With the WeaponRegistrator disabled, a second of held Attack must leave the
                // tortoise at full hp. Re-enabling it must make the same input hurt.
                gun.enabled = false;
                Run("hold Attack", "wait 1", "release Attack");
                Assert.Equal(target.maxhp, target.getHp());
                gun.enabled = true;
                Run("hold Attack", "wait 1", "release Attack");
                Assert.True(target.getHp() < target.maxhp, ship + " does not fire once enabled again");
            }

            LaserWeapon laser = Battle(ShipDescriptor.SHIP_TYPE.SHIP_SIX, Session.DIFFICULTY_MODE.NORMAL).playerShips[0].GetComponentInChildren<LaserWeapon>();
            // Disabling LaserWeapon leaves only the direct TurnOn and TurnOff calls below driving
            // the ray.
            laser.enabled = false;
            laser.laserRay.TurnOn();
            Run("wait 0.5");
            laser.laserRay.TurnOff();
            Run("wait 0.1");
            // The ray is turned back on only 0.1 s after TurnOff, while it may still be hiding.
            // Half a second later it must be active with its local y scale back at 1 to three
            // decimals.
            laser.laserRay.TurnOn();
            Run("wait 0.5");
            Assert.True(laser.laserRay.gameObject.activeSelf);
            Assert.Equal(1f, laser.laserRay.transform.localScale.y, 3);
        }

        [Fact]
        public void TooltipsStandOnTheirPickupAndLeaveWithItAndBonusesKeepTheirType()
        {
            MasterLevelManager m = Battle(ShipDescriptor.SHIP_TYPE.BASIC, Session.DIFFICULTY_MODE.NORMAL);
            GameObject pickup = m.bonusHandler.CreateRandomWeaponPickup(100, 100);
            PickupTooltipUI tooltip = pickup.GetComponent<WeaponPickup>().pickupUI;
            // The tooltip's position is compared in screen space: the pickup's world position goes
            // through WorldToScreenPoint with a 0.01 tolerance.
            Assert.True((Camera.main.WorldToScreenPoint(pickup.transform.position) - tooltip.transform.position).magnitude < 0.01f);
            Run("wait 18");
            Assert.False(pickup.activeInHierarchy);
            // The comparison uses == rather than Assert.Null because Unity's overloaded == reports
            // a destroyed object as null, while Assert.Null checks for a real null reference.
            Assert.True(tooltip == null);

            // A snake or priest reload bonus is taken as that bonus, not as the player's.
            Vector3 at = m.playerShips[0].transform.position;
            foreach (var bonus in new[] { PickupDescriptor.PICKUP_TYPE.RELOAD_TIME_SNAKE, PickupDescriptor.PICKUP_TYPE.RELOAD_TIME_PRIEST })
            {
                var offered = new System.Collections.Generic.List<PickupDescriptor.PICKUP_TYPE> { bonus };
                // Player one's pickupCollected flag is reset before each offer, so both passes
                // start from the same state.
                m.pickupCollected[0] = false;
                // The offered list holds only the one bonus under test and is passed by ref as the
                // method requires.
                m.bonusHandler.CreateLevelAwardPrefab(at.x, at.y, ref offered);
                Run("wait 0.1", "press Pickup", "wait 0.1");
                Assert.Contains(bonus, Session.getInstance().players[0].selectedPickups);
            }
            // Neither pass may have turned the ally bonus into the player's own reload bonus.
            Assert.DoesNotContain(PickupDescriptor.PICKUP_TYPE.RELOAD_TIME_PLAYER, Session.getInstance().players[0].selectedPickups);
        }

        [Fact]
        public void AHealOrbFlyingToADestroyedAllyIsHidden()
        {
            foreach (var healer in new[] { AllyDescriptor.AType.ALLIGATOR_PRIEST, AllyDescriptor.AType.UNKILLABLE_GIRL })
            {
                // The healer is at index 1 and the owl at index 2, so the owl is the wounded
                // friend the orb flies to.
                MasterLevelManager m = Battle(ShipDescriptor.SHIP_TYPE.BASIC, Session.DIFFICULTY_MODE.NORMAL, healer, AllyDescriptor.AType.OWL_BRUTE);
                Damageable owl = m.allies[0][2];
                owl.TakeDamage(1);
                FollowerPriest priest = m.allies[0][1].GetComponent<FollowerPriest>();
                FollowerGirl girl = m.allies[0][1].GetComponent<FollowerGirl>();
                // Exactly one of the two components is expected on the healer. The priest is tried
                // first, and the girl's special runs otherwise.
                if (priest != null) priest.PriestSpecial(); else girl.GirlSpecial();
                GameObject orb = priest != null ? priest.orb : girl.orb;
                Run("wait 0.6");
                Assert.True(orb.activeSelf);
                // The owl is removed from the manager's friendly list before Destroy, which takes
                // effect only at the end of the frame. The orb must then be hidden within 0.6 s.
                m.RemoveFriendly(0, owl);
                Object.Destroy(owl.gameObject);
                Run("wait 0.6");
                Assert.False(orb.activeSelf, healer + "'s orb stays");
            }
        }

        [Fact]
        public void ThePoolServesAfterAnOlderPoolIsDestroyedAndGivesNothingWhenTurnedOff()
        {
            MasterLevelManager m = Battle(ShipDescriptor.SHIP_TYPE.BASIC, Session.DIFFICULTY_MODE.NORMAL);
            GameObject old = TestGame.Find("IxnenexPoolManager");
            // The new pool exists before the old one is destroyed, so for a frame two pools are in
            // the scene.
            new GameObject("NewPool").AddComponent<IxnenexPoolManager>();
            Object.Destroy(old);
            Run("wait 0.1");
            // Create is exercised with the prefab GameObject before TurnOff and with a component
            // overload after it. Once turned off it must return null.
            Assert.NotNull(IxnenexPoolManager.Create(m.coinPrefab, Vector3.zero, Quaternion.identity));
            IxnenexPoolManager.TurnOff();
            Assert.Null(IxnenexPoolManager.Create(m.coinPrefab.GetComponent<CoinPickup>(), Vector3.zero, Quaternion.identity));
        }

        [Fact]
        public void APromptNamesTheKeyboardKeyBeforeAnyControllerIsUsed()
        {
            TestGame.Start();
            Rewired.Player p = Rewired.ReInput.players.GetPlayer(0);
            // The first icon name is read in whatever controller state TestGame.Start leaves.
            // Clearing lastActiveController must not change it, so the name before any controller
            // is used is the keyboard's.
            string key = PlayerInputAxes.GetButtonIconName("Attack", new[] { p });
            p.controllers.lastActiveController = null;
            Assert.Equal(key, PlayerInputAxes.GetButtonIconName("Attack", new[] { p }));
        }

        [Fact]
        public void EachShipsSpecialNeedsItsChargeAndTheBarRefills()
        {
            var ships = new[] { ShipDescriptor.SHIP_TYPE.BASIC, ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE, ShipDescriptor.SHIP_TYPE.SHIP_THREE,
                ShipDescriptor.SHIP_TYPE.SHIP_FOUR, ShipDescriptor.SHIP_TYPE.SHIP_FIVE, ShipDescriptor.SHIP_TYPE.SHIP_SIX };
            // Each entry is the charge that ships[i] should have just after its special: 5 for
            // SHIP_FOUR, 2.5 for SHIP_FIVE, and 0 for the rest. The +0.2 in the range allows a
            // little refill during the 0.1 s wait.
            float[] left = { 0, 0, 0, 5, 2.5f, 0 };
            for (int i = 0; i < ships.Length; i++)
            {
                MasterLevelManager m = Battle(ships[i], Session.DIFFICULTY_MODE.NORMAL, AllyDescriptor.AType.ALLIGATOR_PRIEST);
                Damageable ship = Ship(m), priest = m.allies[0][1];
                // The ship is hurt by 2 first, so a special that heals has hp to restore.
                // SHIP_THREE's case expects hp 5.
                ship.TakeDamage(2);
                Run("wait 1");
                // x is taken just before the special, so SHIP_FOUR's case can check that it moved
                // about 100 units to the right.
                float x = ship.transform.position.x;
                Run("press Special", "wait 0.1");
                Assert.InRange(m.specialCharges[0], left[i], left[i] + 0.2f);
                switch (ships[i])
                {
                    case ShipDescriptor.SHIP_TYPE.BASIC:
                    case ShipDescriptor.SHIP_TYPE.SHIP_SIX:
                        Assert.True(ship.transform.Find("Shield").gameObject.activeSelf);
                        break;
                    case ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE:
                        // ActiveBulletCount counts only pooled bullets still marked active, so 16
                        // is what the special has in flight 0.1 s after firing.
                        Assert.Equal(16, UbhObjectPool.instance.ActiveBulletCount());
                        break;
                    case ShipDescriptor.SHIP_TYPE.SHIP_THREE:
                        Assert.Equal(5, ship.getHp(), 3);
                        break;
                    case ShipDescriptor.SHIP_TYPE.SHIP_FOUR:
                        Assert.InRange(ship.transform.position.x - x, 95, 105);
                        Assert.True(priest.hasBuff(BuffDebuff.TYPE.INVULNERABLE));
                        break;
                    case ShipDescriptor.SHIP_TYPE.SHIP_FIVE:
                        Assert.Equal(5, EngineLoop.Objects().Count(o => o.name == "FlyingShield(Clone)" && o.activeInHierarchy));
                        Assert.True(priest.hasBuff(BuffDebuff.TYPE.INVULNERABLE));
                        break;
                }
                // A charge of 1 must not be enough. The "> 1" check shows the bar went on
                // refilling instead of being spent, and ten more seconds must fill it to
                // MAX_CHARGE.
                m.specialCharges[0] = 1;
                Run("press Special", "wait 0.1");
                Assert.True(m.specialCharges[0] > 1, ships[i] + " used its special without charge");
                Run("wait 10");
                Assert.True(m.specialCharges[0] >= MasterLevelManager.MAX_CHARGE);
            }
        }

        [Fact]
        public void AlliesFlyInFormationFireAndTheirSpecialsChargeFromHitsAndADeadAllyIsReported()
        {
            MasterLevelManager m = Battle(ShipDescriptor.SHIP_TYPE.BASIC, Session.DIFFICULTY_MODE.EASY, AllyDescriptor.AType.OWL_BRUTE, AllyDescriptor.AType.OXELG_SAMURAI);
            // Three entries for two allies: the allies start at index 1.
            Assert.Equal(3, m.allies[0].Count);
            // The ship climbs for 0.3 s and then holds still for 0.5 s, so the allies settle into
            // formation before their offsets are read.
            Run("axis Move Vertical 1", "wait 0.3", "axis Move Vertical 0", "wait 0.5");
            Vector3 ship = m.playerShips[0].transform.position;
            Vector3 owl = m.allies[0][1].transform.position - ship, samurai = m.allies[0][2].transform.position - ship;
            Assert.InRange(owl.x, -25, -15);
            Assert.InRange(owl.y, 20, 30);
            Assert.InRange(samurai.y, -30, -20);

            // The owl's bullets heal the weakest friend on each hit; the samurai's charge a salvo.
            Ship(m).TakeDamage(3);
            float hp = Ship(m).getHp();
            // One tortoise goes in line with each ally's height offset, so each ally's fire meets
            // its own target. Raising maxhp to 1000 and calling Init again keeps them alive
            // through twelve seconds of fire.
            foreach (float y in new[] { owl.y, samurai.y })
            {
                Damageable tortoise = Enemy(m, m.tortoiseEnemyPrefab, 120, ship.y + y);
                tortoise.maxhp = 1000;
                tortoise.Init();
            }
            string log = Run("hold Attack", "wait 12", "release Attack");
            // The ship was hurt by 3 beforehand, so a higher hp after the attack shows the owl's
            // hits healed it. The log must also carry the samurai's salvo.
            Assert.True(Ship(m).getHp() > hp);
            Assert.Contains("OXELG!", log);

            Damageable samuraiShip = m.allies[0][2];
            // 100 damage kills the samurai. A second later Session must list it as dead rather
            // than current, the manager must drop it to two entries, and a dialog box naming the
            // Samurai must be on screen.
            samuraiShip.TakeDamage(100);
            string screen = Run("wait 1", "show");
            Assert.DoesNotContain(AllyDescriptor.AType.OXELG_SAMURAI, Session.getInstance().players[0].currentAllies);
            Assert.Contains(AllyDescriptor.AType.OXELG_SAMURAI, Session.getInstance().players[0].deadAllies);
            Assert.Equal(2, m.allies[0].Count);
            Assert.Contains("DialogBox/Name: Samurai", screen);
        }

        [Fact]
        public void EnemyFireMinesAndContactHurtTheShipShieldsAndInvulnerabilityHoldAndKillsDropCoins()
        {
            MasterLevelManager m = Battle(ShipDescriptor.SHIP_TYPE.BASIC, Session.DIFFICULTY_MODE.NORMAL);
            Damageable ship = Ship(m);
            // Extra hp leaves room for the hits below without killing the ship.
            ship.AdjustHp(20);
            Vector3 at = ship.transform.position;

            // A shield takes one whole hit; invulnerability takes all; right after a hit the ship
            // is invulnerable for a moment.
            float hp = ship.getHp();
            ship.AddReplaceBuff(BuffDebuff.TYPE.SHIELDED, new BuffDebuff(BuffDebuff.TYPE.SHIELDED, "", -1));
            ship.TakeDamage(1);
            Assert.Equal(hp, ship.getHp());
            Assert.False(ship.hasBuff(BuffDebuff.TYPE.SHIELDED));
            ship.AddReplaceBuff(BuffDebuff.TYPE.INVULNERABLE, new BuffDebuff(BuffDebuff.TYPE.INVULNERABLE, "", 1));
            ship.TakeDamage(1);
            Assert.Equal(hp, ship.getHp());
            // After 1.1 s the one-second invulnerability is over. Two hits in a row then cost only
            // 1 hp, because the second lands inside the short invulnerability that follows the
            // first.
            Run("wait 1.1");
            ship.TakeDamage(1);
            ship.TakeDamage(1);
            Assert.Equal(hp - 1, ship.getHp());

            // Ramming an enemy, a homing mine and enemy fire each cost hp; the health bar shows.
            hp = ship.getHp();
            // A fighter 100 units ahead at speed 100 reaches the ship within the 1.5 s wait, and
            // ramming costs exactly 1 hp.
            m.SpawnStraightMovingShip(m.basicFighterPrefab, at.x + 100, at.y, 100, Quaternion.Euler(0, 0, 90));
            Run("wait 1.5");
            Assert.Equal(hp - 1, ship.getHp());
            m.SpawnMines(2);
            Run("wait 11");
            Assert.True(ship.getHp() < hp);
            hp = ship.getHp();
            // A shooting fighter 200 units ahead at the ship's height gets 4.5 s to fire. The dump
            // must then show the health bar's percent text.
            Enemy(m, m.shootingFighterPrefab, 200, at.y);
            string screen = Run("wait 4.5", "show");
            Assert.True(ship.getHp() < hp);
            Assert.Contains("text Canvas/EffectLayer/Healthbar(Clone)/Percent: ", screen);

            // A killed enemy explodes and leaves a coin where it was.
            Damageable fighter = Enemy(m, m.basicFighterPrefab, 150, 120);
            // The drop chance is set to 1 before the kill so the coin assert does not hinge on a
            // roll. The coin must lie within 1 unit of the fighter's place.
            fighter.coinDropChance = 1;
            fighter.TakeDamage(5);
            Run("wait 0.1");
            Assert.Contains(EngineLoop.Objects(), o => o.name == "Coin(Clone)" && o.activeInHierarchy && (o.transform.position - new Vector3(150, 120)).magnitude < 1);
            Assert.Contains(EngineLoop.Objects(), o => o.name == "Explosion(Clone)" && o.activeInHierarchy);
        }

        [Fact]
        public void KillsCoinsAndMedalsRaiseScoreComboAndShipPartsOnTheHud()
        {
            MasterLevelManager m = Battle(ShipDescriptor.SHIP_TYPE.BASIC, Session.DIFFICULTY_MODE.INSANE);
            Session s = Session.getInstance();
            Vector3 at = m.playerShips[0].transform.position;
            Damageable fighter = Enemy(m, m.basicFighterPrefab, 150, at.y);
            fighter.coinDropChance = 1;
            string screen = Run("hold Attack", "wait 1", "release Attack", "wait 0.5", "show");
            Assert.Contains("text Canvas/HUD/Score: Score: 10", screen);

            // The coin is made at the ship's position so it is collected during the wait. 10 + 50
            // × 2 = 110, the same doubling the medal check writes out as 600 * 2.
            IxnenexPoolManager.Create(m.coinPrefab, at, Quaternion.identity).GetComponent<CoinPickup>().scoreValue = 50;
            Run("wait 0.5");
            Assert.Equal(110UL, s.currentScore);
            Assert.Equal(2UL, s.comboMeter);

            // The part count is read before the medal so the check can show it dropped by exactly
            // one. The score goes to 110 + 1200 = 1310, the figure the HUD text must show.
            short parts = s.partsToUnlockShip[4];
            IxnenexPoolManager.Create(m.medalPrefab, at, Quaternion.identity).GetComponent<MedalPickup>().Init(1);
            screen = Run("wait 0.5", "show");
            Assert.Equal(parts - 1, s.partsToUnlockShip[4]);
            Assert.Equal(110UL + 600 * 2, s.currentScore);
            Assert.Contains("text Canvas/HUD/Score: Score: 1310", screen);
            Assert.Contains("text Canvas/HUD/ComboNumber: x" + s.comboMeter, screen);
            Assert.Contains("text Canvas/HUD/ScoreMeter/Combo: x" + s.comboMeter, screen);
            Run("wait 2");
            // Two seconds later the combo number has left the scene.
            Assert.Null(TestGame.Find("ComboNumber"));
        }

        [Fact]
        public void PauseStopsTimeShowsBonusesOpensSettingsAndQuitsToTheTitleAfterTheQuestion()
        {
            MasterLevelManager m = Battle(ShipDescriptor.SHIP_TYPE.BASIC, Session.DIFFICULTY_MODE.NORMAL);
            Session.getInstance().AddPickUp(0, PickupDescriptor.PICKUP_TYPE.PLUS_HP);
            Vector3 at = m.playerShips[0].transform.position;
            // Half a second of movement input while paused must leave timeScale at 0 and the
            // ship's x unchanged to one decimal.
            string screen = Run("press Pause", "wait 0.1", "axis Move Horizontal 1", "wait 0.5", "axis Move Horizontal 0", "show");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(at.x, m.playerShips[0].transform.position.x, 1);
            // "\\n" is a backslash and an n in the C# string, matching how the dump writes the
            // line break in the bonuses text.
            Assert.Contains("text Canvas/PauseWindow/P1Bonuses: <color=red>Player bonus</color>\\n" + TranslationHandler.Translate("pickup_plus_hp"), screen);
            Assert.Contains("paused", screen);

            Run("press Pause", "wait 0.1");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(m.pauseWindow.activeSelf);

            // Settings open over the pause menu for this player and close back to it.
            Run("press Pause", "wait 0.1", "axis Move Vertical -1", "wait 0.1", "axis Move Vertical 0", "press Attack", "wait 0.1");
            Assert.True(TestGame.Find("SettingsPanel").activeInHierarchy);
            Assert.Equal(Vector3.zero, m.pauseWindow.transform.localScale);
            Run("press Special", "wait 0.1");
            Assert.Null(TestGame.Find("SettingsPanel"));
            Assert.Equal(Vector3.one, m.pauseWindow.transform.localScale);

            // Quit asks first; its second choice is the yes.
            screen = Run("axis Move Vertical -1", "wait 0.1", "axis Move Vertical 0", "press Attack", "wait 0.1", "show");
            Assert.Contains("text Canvas/ModalQuestionPanel/QuestionText: Quit to the main menu?", screen);
            string log = Run("axis Move Vertical -1", "wait 0.1", "axis Move Vertical 0", "press Attack", "wait 0.2");
            Assert.Contains("[scene] loading TitleScreen", log);
        }
    }
}
